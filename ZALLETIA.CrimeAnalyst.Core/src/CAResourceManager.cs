using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

namespace ZALLETIA.CrimeAnalyst.Core
{
    /// <summary>
    /// Singleton class for storing localisable resources for Crime Analyst.  Storing resources in this manner speeds up
    /// resource retrieval.
    /// </summary>
    [ComVisible(false)]
    public sealed class CAResourceManager
    {
        /// <summary>
        /// List of resource files stored in the .resource file DLLs in the Crime Analyst install directory.
        /// </summary>
        public const string c_CAResources = "CrimeAnalyst";
		public const string c_CAResources2 = "CrimeAnalyst2";

        /// <summary>
        /// Created once in the static constructor, so all callers share one instance and one
        /// resource load.
        /// </summary>
        private static readonly CAResourceManager instance;

        private Dictionary<string, ResourceSet> _loadedResources = null;

        // Singleton class.  This will ensure that no other instances of this object can be created.
        #region Class Initialization

        static CAResourceManager()
        {
            instance = new CAResourceManager();
        }

        private CAResourceManager()
        {
            // Call GetResources on a seperate thread.  Calling this asynchronously will name the thread and run it at the highest priority thus
            // optimising speed and efficiency.
            ThreadStart ts = new ThreadStart(GetResources);
            // Loading runs on a background thread, so until it finishes GetResource falls back to
            // reading single files from disk.
            Thread t = new Thread(ts);
            t.Priority = ThreadPriority.Highest;
            t.Name = "GetResources Thread";
            t.Start();
        }

        /// <summary>
        /// Gets all .resource files stored the in the install directory and stores them in a list.
        /// </summary>
        private void GetResources()
        {
            try
            {
                Dictionary<string, ResourceSet> resSet = new Dictionary<string, ResourceSet>();
                string installPath = System.IO.Path.Combine(CAUtility.GetInstallPath(), "Resources");
                DirectoryInfo dir = new DirectoryInfo(installPath);
                // Each .resources file is keyed by its name without extension, e.g.
                // CrimeAnalyst.resources becomes CrimeAnalyst.
                foreach (FileInfo f in dir.GetFiles("*.resources"))
                {
                    ResourceSet rs = new ResourceSet(f.FullName);
                    resSet.Add(Path.GetFileNameWithoutExtension(f.Name), rs);
                }
                // The dictionary is published only when fully built, so readers see either null or
                // a complete set.
                _loadedResources = resSet;
            }
            catch (Exception ex)
            {
                // Any load failure leaves _loadedResources null, so every lookup keeps using the
                // slower per-file path.
                MessageBox.Show("Resource error: " + ex.ToString());
            }
        }

        // Instance getter - enforces singleton.
        public static CAResourceManager Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        // The following methods return resources from the respective .resource dll files stored in the install directory.
        #region Get Resource methods

        /// <summary>
        /// Gets a single resource from a selected .resource file in the install directory.
        /// </summary>
        /// <param name="resourceFile">The name of the .resource file.</param>
        /// <param name="key">The resource key to search for in the respective .resource file.</param>
        /// <returns>Requested resource.</returns>
        public object GetSingeResource(string resourceFile, string key)
        {
            ResourceManager resManager = null;
            try
            {
                string installPath = System.IO.Path.Combine(CAUtility.GetInstallPath(), "Resources");
                // A fresh file-based manager is created on every call, which makes this path
                // slower than the cached sets.
                resManager = ResourceManager.CreateFileBasedResourceManager(resourceFile, installPath, null);
                return resManager.GetObject(key);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Resource error: " + ex.ToString());
                return null;
            }
			finally
			{
				resManager = null;
			}
        }

        /// <summary>
        /// Gets a specified resource from a predefined .resource file.  Resources are loaded in from .resource
        /// files upon class initialization to increase speed.
        /// </summary>
        /// <param name="resourceFile">The name of the .resource file, e.g. CrimeAnalyst - the main CA resource file</param>
        /// <param name="key">The resource key to search for in the respective .resource file.
        /// For a comprehensive list of resource keys consult the .resx files of the respective resource file
        /// in the code directory.</param>
        /// <returns>Requested resource.</returns>
        public dynamic GetResource(string resourceFile, string key)
        {
            try
            {
                // If the resources are unavailable, select a specific file to get the resource from.
                if (_loadedResources == null)
                {
                    return this.GetSingeResource(resourceFile, key);
                }
                else
                {
                    // An unknown file name throws and is caught below, returning null after
                    // showing a message; the lookup ignores case.
                    return _loadedResources[resourceFile].GetObject(key, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Resource error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Specific method for retrieving the Crime Analyst banner bitmap.  this method sets the display bar background
        /// as transparent instead of the semi transparent box.
        /// </summary>
        /// <returns>A bitmap of the CA banner.</returns>
        public Bitmap GetBranding()
        {
            Bitmap brand = (Bitmap)GetResource(c_CAResources, "Branding");
            // The top-left pixel is taken as the background colour to remove.
            Color c = brand.GetPixel(0, 0);
            // A fully transparent corner means the image already has no background box, so it is
            // returned unchanged.
            if (c.A != 0)
            {
                // Every colour within 2 below to 1 below each channel of the corner colour is made
                // transparent, softening the edge tones; 3 × 3 × 3 = 27 colours per image.
                byte b = (byte)3;
                // Byte arithmetic wraps, so a channel under 3 starts near 255 and the loop walks
                // through wrapped values.
                byte red = (byte)(c.R - b);
                do
                {
                    red++;
                    byte green = (byte)(c.G - b);
                    do
                    {
                        green++;
                        byte blue = (byte)(c.B - b);
                        do
                        {
                            blue++;
                            brand.MakeTransparent(Color.FromArgb(red, green, blue));
                            System.Console.WriteLine(red.ToString() + green.ToString() + blue.ToString());
                        } while (blue < c.B);
                    } while (green < c.G);
                } while (red < c.R);
            }
            return brand;
        }

        #endregion
    }


}
