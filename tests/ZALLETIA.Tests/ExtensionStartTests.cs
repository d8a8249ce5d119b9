/*
 * Starts the host application on a one-point shapefile and checks the Crime Analyst extension's
 * state, its menu and its toolbar commands when no licence is present.
 */
using System;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;

namespace ZALLETIA.Tests
{
    public class ExtensionStartTests
    {
        /// <summary>The example's start on a one-point shapefile: the toolbar's commands are created
        /// from CAToolbar's CLSIDs, and without a licence every analysis command is disabled.</summary>
        [Fact]
        public void ToolbarCommandsAreCreatedAndDisabledWithoutLicence()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ext" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string shp = Path.Combine(dir, "crimes.shp");
            // One feature with a single ID attribute is enough to give the map one layer.
            Shapefile.WriteAllFeatures(new[] { new Feature(new Point(530000, 180000), new AttributesTable { { "ID", 1 } }) }, shp);
            TestSetup.Init();
            // Closes any unexpected modal dialog during start-up so that the test cannot block.
            using (new DialogCloser())
            {
                MxApplicationClass app = ArcMapHost.Host.Setup(shp);
                var extension = ArcMapHost.Host.Start(app);
                Assert.Equal(1, ((IMxDocument)app.Document).FocusMap.LayerCount);
                Assert.Equal(esriExtensionState.esriESEnabled, extension.State);
                // The extension is enabled, yet its tools stay off without a licence.
                Assert.False(extension.ToolsEnabled);
                Assert.NotNull(app.Document.CommandBars.Find("ZALLETIA.CrimeAnalyst.CAMenu", false, true));
                CommandItemClass toolbar = (CommandItemClass)app.Document.CommandBars.Find(ArcMapHost.Host.ToolbarID, false, true);
                var commands = toolbar.Items.Where(i => i.Command != null).ToList();
                // The toolbar must hold 13 commands, and every one must be disabled.
                Assert.Equal(13, commands.Count);
                Assert.All(commands, c => Assert.False(c.Command.Enabled, c.Name));
            }
        }
    }
}
