/*
 * Defines a toolbar for ArcMap as a COM class. Registration adds the class to ArcMap's command-bar
 * category and also creates a per-user registry subkey named after the class key under
 * PremierToolbars. Unregistration removes both. At runtime the host reads ItemCount, then calls
 * GetItemInfo once for each position to get that command's CLSID and whether a new group starts at
 * it. Caption and Name are read from the shared resource manager's "CrimeAnalyst" section.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ZALLETIA.CrimeAnalyst.Core;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration;
using ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration.Hotspot;
using ZALLETIA.CrimeAnalyst.Desktop.UI;

namespace ZALLETIA.CrimeAnalyst.Desktop.ArcGISIntegration
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("ad529123-5cec-4ffa-911f-8b58b39c984f")]
    [ProgId("ZALLETIA.CrimeAnalyst.CAToolbar")]
    public class CAToolbar : IToolBarDef
    {
        #region COM Registraion Function(s)
        /// <summary>
        /// Runs when the assembly is registered for COM. regKey is the class's registry path under
        /// CLSID, so its last segment is the braced CLSID, and that becomes the subkey name, e.g.
        /// "{ad529123-5cec-4ffa-911f-8b58b39c984f}".
        /// </summary>
        [ComRegisterFunction()]
        private static void Reg(string regKey)
        {
            MxCommandBars.Register(regKey);

            //code added to acquire toolbarname from regKey string and programmatically add registry entry
            //that allows toolbar to be shown or "considered" shown at first run of the application

            string strToolbarName = regKey.Substring(regKey.LastIndexOf(@"\") + 1);
            string strKeyPath = @"Software\ESRI\Desktop10.0\ArcMap\Settings\PremierToolbars\";

            string mysubkey;

            // The key is opened writable under HKEY_CURRENT_USER, so only the user running
            // registration is affected.
            RegistryKey PTkey = Registry.CurrentUser.OpenSubKey(strKeyPath, true);

            // CreateSubKey also creates any missing parent keys on the path and returns the key
            // open for writing.
            if (PTkey == null)
            { PTkey = Registry.CurrentUser.CreateSubKey(strKeyPath); } 
            if (PTkey != null)
            {
                mysubkey = strToolbarName;

                // When the subkey already exists, CreateSubKey opens it instead of failing, so
                // registering twice leaves a single entry.
                PTkey.CreateSubKey(mysubkey);
                   
                PTkey.Close();
            }
        }

        /// <summary>
        /// Runs when the assembly is unregistered; it derives the same subkey name from regKey as
        /// Reg does.
        /// </summary>
        [ComUnregisterFunction()]
        private static void Unreg(string regKey)
        {
            MxCommandBars.Unregister(regKey);

            string strToolbarName = regKey.Substring(regKey.LastIndexOf(@"\") + 1);
            string strKeyPath = @"Software\ESRI\Desktop10.0\ArcMap\Settings\PremierToolbars\";

            // When the PremierToolbars key is absent, nothing is created and nothing is deleted.
            RegistryKey PTkey = Registry.CurrentUser.OpenSubKey(strKeyPath,true);

            if (PTkey != null)
            {
                // A missing subkey is ignored rather than raising an exception.
                PTkey.DeleteSubKey(strToolbarName, false);

                PTkey.Close();
            }      
        }
        #endregion

        /// <summary>
        /// Singleton resource source shared with the other Crime Analyst classes.
        /// </summary>
        private CAResourceManager _resourceManager = CAResourceManager.Instance;

        public CAToolbar()
        {
        }

        /// <summary>
        /// ArcMap calls this for each pos from 0 to ItemCount - 1. Group = true marks the item as
        /// the first of a new group, so ArcMap draws a separator before it. Any pos outside 0–15
        /// leaves itemDef untouched. The CLSID at position 15 matches the Guid attribute of
        /// CACmdToggleTemporalslider, so that toggle command is the last button.
        /// </summary>
        public void GetItemInfo(int pos, ESRI.ArcGIS.SystemUI.IItemDef itemDef)
        {
            switch (pos)
            {
                //Import Handlers Group
                case 0:
                    itemDef.Group = false;
                    itemDef.ID = "{7ebea178-3d1a-4010-93ec-58da46851791}";
                    break;
                //Create Layer Group
                case 1:
                    itemDef.Group = true;
                    itemDef.ID = "{C4A65549-DDF4-4b68-B11B-371A638D2D04}";
                    break;
                case 2:
                    itemDef.Group = false;
                    itemDef.ID = "{55425B75-2CE4-4909-B40A-CFE50FAD1896}";
                    break;
                //Filter Infomation Group
                case 3:
                    itemDef.Group = true;
                    itemDef.ID = "{8fbb5b12-5e68-4a5f-aba7-5bdb6ea8ff76}";
                    break;
                case 4:
                    itemDef.Group = false;
                    itemDef.ID = "{9394cc9f-8ce4-4977-8da9-934b670f90e3}";
                    break;
                case 5:
                    itemDef.Group = false;
                    itemDef.ID = "{3bfe2dc3-fcec-4bdb-8799-338924fe61b7}";
                    break;
                //Detail Filter Group
                case 6:
                    itemDef.Group = true;
                    itemDef.ID = "{c3ed82ed-07d0-424d-8dd9-e42401ee020b}";
                    break;
                case 7:
                    itemDef.Group = false;
                    itemDef.ID = "{7c2807fd-7d8d-4fe7-8f9e-e7fd16f5a778}";
                    break;
                case 8:
                    itemDef.Group = false;
                    itemDef.ID = "{EBD49657-9124-11D2-A086-0000F8775BF9}";
                    break;
                //Temporal Slider Group
                case 9:
                    itemDef.Group = true;
                    itemDef.ID = "{7bbffb00-eff0-47a4-b0b7-8597dd76e712}";
                    break;
                case 10:
                    itemDef.Group = false;
                    itemDef.ID = "{aa7a0327-3aac-4032-bd74-0a4ac5971116}";
                    break;
                //Hotspot Analysis Group
                case 11:
                    itemDef.Group = true;
                    itemDef.ID = "{00b64988-855d-4f02-b064-2c98132ab47a}";
                    break;
                case 12:
                    itemDef.Group = false;
                    itemDef.ID = "{ebcc6307-d5fc-4e5b-b813-5cbe345f35e9}";
                    break; 
                case 13:
                    itemDef.Group = true;
                    itemDef.ID = "{4869c7db-37bf-4da3-99ac-66803bc5c7c0}";
                    break;
                case 14:
                    itemDef.Group = true;
                    itemDef.ID = "{08bf6250-ad6d-444b-9284-64dc0b4df32e}";
                    break;            
                case 15:
                    itemDef.Group = false;
                    itemDef.ID = "{2B7FAB26-8FF5-492a-9CA8-464519370E5F}";
                    break;
                default: break;
            }
        }

        public string Caption
        {
            get { return (_resourceManager.GetResource("CrimeAnalyst", "Title") as string); }
        }

        /// <summary>
        /// Must equal the number of cases in GetItemInfo (positions 0–15). Raising it without
        /// adding a case leaves the extra items without an ID.
        /// </summary>
        public int ItemCount
        {
            get { return 16; }
        }

        public string Name
        {
            get { return (_resourceManager.GetResource("CrimeAnalyst", "ToolbarName") as string); }
        }

    }
}
