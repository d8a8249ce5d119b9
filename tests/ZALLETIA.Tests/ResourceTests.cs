/*
 * Reads entries from the resource sets through the CAResourceManager singleton, after
 * TestSetup.Init has pointed it at the resources. It covers a string, a format message, an icon
 * and the branding bitmap, and checks that an unknown key gives null.
 */
using System.Drawing;
using Xunit;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.Tests
{
    public class ResourceTests
    {
        public ResourceTests() { TestSetup.Init(); }

        [Fact]
        public void ReadsStringMessageAndImageFromTheResourceSets()
        {
            CAResourceManager rm = CAResourceManager.Instance;
            Assert.Equal("Crime Analyst", rm.GetResource("CrimeAnalyst", "ShortTitle"));
            // The LayerDescription entry is a format string with three placeholders: offence,
            // bandwidth and cell size.
            string message = string.Format((string)rm.GetResource("Hotspot", "LayerDescription"), "Burglary", 250m, 50m);
            Assert.Equal("Hotspot of Burglary, bandwidth 250, cell size 50.", message);
            Assert.IsType<Icon>(rm.GetResource("Queries", "Tree_User"));
            Assert.IsType<Bitmap>(rm.GetBranding());
        }

        [Fact]
        public void UnknownKeyGivesNull()
        {
            // An unknown key gives null rather than throwing.
            Assert.Null(CAResourceManager.Instance.GetResource("CrimeAnalyst", "NoSuchKey"));
        }
    }
}
