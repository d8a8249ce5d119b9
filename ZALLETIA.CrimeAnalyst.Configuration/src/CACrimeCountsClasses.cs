/*
 * Keeps a list of crime count classifications in an XML config file in the user's profile and
 * loads it back. Loading with no folder picks the local or roaming profile, seeds the user file
 * from the common application data copy if there is none, and then reconciles the list.
 * Reconciling drops entries whose version does not match the running assembly and merges back, by
 * name, entries from the common copy. AppendNewClassification and DeleteClassification write the
 * file straight away. Every write goes through SaveAppSettings, which does nothing unless
 * _settingsChanged is set.
 */
namespace ZALLETIA.CrimeAnalyst.Configuration
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Xml.Serialization;
	using System.Reflection;
	using System.Collections.Specialized;
	using System.Windows.Forms;

	using ZALLETIA.CrimeAnalyst.Core;

	#region Public Classes

    /// <summary>
    /// Contains the structure of the cCounts.config file.
    /// </summary>
	[XmlIncludeAttribute(typeof(Classification))]
	public class CACrimeCountsClasses
	{
		#region Private Member Variables

		/// <summary>
		/// _userpath starts with a backslash so it can be appended directly to a special folder
		/// path, both when reading and when writing.
		/// </summary>
		private CAResourceManager _resourceManager = CAResourceManager.Instance;
		private string _userpath;
		private ArrayList _classifications;
		private bool _local = true;
		private bool _settingsChanged;
		/// <summary>
		/// The file name is the localized caption with its spaces removed, so a caption of "A B"
		/// gives "AB.config".
		/// </summary>
		private string _countsConfigName = ((string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "CrimeCounts_Caption")).Replace(" ", "");

		#endregion

		#region Public Member Variables

		/// <summary>
		/// The collection of classifications.
		/// </summary>
		public ArrayList Classifications
		{
			get
			{
				return this._classifications;
			}
			set
			{
				// Replacing the list marks the settings as changed but does not write them; the
				// next SaveAppSettings call does.
				_classifications = value;
				_settingsChanged = true;
			}
		}

		/// <summary>
		/// Empty classification
		/// </summary>
		[XmlIgnore]
		static public readonly Classification EmptyClassification = new Classification();

		/// <summary>
		/// Name of built in custom classification
		/// </summary>
		[XmlIgnore]
		public const string c_customString = "Custom";

		#endregion

		/// <summary>
		/// The constructor, initializes member variables.
		/// </summary>
		public CACrimeCountsClasses()
		{
			_userpath = "\\ZALLETIA\\" + _resourceManager.GetResource("CrimeAnalyst", "Name");
		}

        /// <summary>
        /// Appends the new classification.
        /// </summary>
        /// <param name="newClassification">The new classification.</param>
        public void AppendNewClassification(Classification newClassification)
		{
			// _classifications must already be set by a load, since Add is called on it directly.
			// The file is rewritten after every single append.
			this._classifications.Add(newClassification);
			this._settingsChanged = true;	
			SaveAppSettings();
		}

		/// <summary>
		/// Delete classifications
		/// </summary>
		/// <param name="name">Name of the classification to delete</param>
		public void DeleteClassification(string name)
		{
			// Only the first entry with a matching name is removed. The break is required because
			// removing from an ArrayList during foreach invalidates the enumerator. The file is
			// saved even when no name matched.
			foreach (Classification c in this._classifications)
			{
				if(c.name == name)
				{
					this._classifications.Remove(c);

					break;
				}
			}

			this._settingsChanged = true;
			SaveAppSettings();
		}

        #region Private Methods

        private void CheckForUpdatedClassifications()
        {
            //Get the assembly version
            System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            //List of classifications to delete
            StringCollection deleteList = new StringCollection();

            // A true value means entries were dropped or stamped, which triggers the merge from
            // the common copy below.
            bool bModified = false;

            //Look through the list of classifications
            for (int i = 0; i < _classifications.Count; i++)
            {
                Classification cl = (Classification)_classifications[i];

                if (string.IsNullOrEmpty(cl.version))
                {
                   if (cl.name == "HO Classification")
                    {
                        deleteList.Add(cl.name);
                    }
                   else if (cl.name == "HO Classifications April 2009")
                   {
                       deleteList.Add(cl.name);
                   }
                   else
                    {
                        //stick in the custom version, so that it can be deleted if necessary
                        cl.version = c_customString;
                        // Classification is a struct, so cl is a copy; writing it back is what
                        // makes the Custom stamp stick in the list.
                        _classifications[i] = cl;
                        _settingsChanged = true;
                    }
                    bModified = true;
                }
                else if (cl.version != c_customString)
                {
                    //Different version
                    if (cl.version != ver.Major + "." + ver.Minor + "." + ver.Build + "." + ver.Revision)
                    {

                       deleteList.Add(cl.name);
                       bModified = true;
                    }
                }
            }

            // Deletions are deferred until after the index loop, because removing during the loop
            // would shift the remaining entries and skip some.
            if (deleteList.Count > 0)
            {
                foreach (string clName in deleteList)
                {
                    DeleteClassification(clName);
                }
                _settingsChanged = true;
            }

            if (bModified)
            {
                //File needs updating!
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                path += _userpath;
                // A fresh instance reads the common copy through the folder overload. If that file
                // is absent, it shows a message and leaves Classifications null, hence the null
                // check.
                CACrimeCountsClasses classes = new CACrimeCountsClasses();
                classes.LoadAppSettings(path);
                if (classes.Classifications != null)
                foreach (Classification cl in classes.Classifications)
                {
                    bool bfound = false;
                    foreach (Classification local in _classifications)
                    {
                        // Matching is by name only. A common entry is added only when no local
                        // entry has the same name, so deleted outdated entries are replaced by
                        // their common versions.
                        if (local.name == cl.name)
                        {
                            bfound = true;
                            break;
                        }
                    }
                    if (!bfound)
                    {
                        AppendNewClassification(cl);
                        _settingsChanged = true;
                    }
                }
            }

            // This writes only if something above set _settingsChanged, so an unchanged list
            // causes no write.
            this.SaveAppSettings();
        }

        /// <summary>
        /// DOES NOT ALTER THE APPLICATION SETTINGS!!!
        /// ONLY WRITES TO FILE
        /// USE FOR PERSISTING CLASSIFICATION SETTINGS
        /// </summary>
        private void SaveAppSettings()
        {
            if (_settingsChanged)
            {
                StreamWriter outStream = null;
                XmlSerializer xmlSerializer = null;

                try
                {
                    // The serializer writes the public Classifications property.
                    // EmptyClassification and c_customString are static members and are not part
                    // of the output.
                    xmlSerializer = new XmlSerializer(typeof(CACrimeCountsClasses));

                    string location;
                    // _local is true by default and is reset only by a profile load in
                    // LoadAppSettings, so saves go to the same profile the file was read from.
                    if (_local)
                        location = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + _userpath;
                    else
                        location = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + _userpath;

                    if (!Directory.Exists(location))
                        Directory.CreateDirectory(location);

                    // The file is overwritten, not appended to. The name matches the ".config" used on
                    // load, also where file names are case-sensitive.
                    outStream = new StreamWriter(location + @"\" + _countsConfigName + ".config", false);

                    // Failures while serializing get their own short message. Path, directory or
                    // stream errors fall to the outer catch, which shows the full exception text.
                    try
                    {
                        //serialize the current state of this class
                        xmlSerializer.Serialize(outStream, this);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst2", "CldNotWriteConfigFile") , (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                    }
                }
                catch (Exception er)
                {
                    MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + er.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                }
                finally
                {
                    // The writer is closed here whether or not serialization succeeded, releasing
                    // the file handle.
                    if (outStream != null)
                        outStream.Close();
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// overloaded method
        /// will search for the counts configuration file at the default locations
        /// </summary>
        /// <returns></returns>
        public bool LoadAppSettings()
        {
            // Reconciling runs only when a list was actually loaded. The return value reflects the
            // load alone, not the reconciliation.
            bool bReturn = (LoadAppSettings(null));
            if (_classifications != null)
                CheckForUpdatedClassifications();
            return bReturn;

        }

		/// <summary>
		/// deserializes the saved counts configuration file so it can be used
		/// </summary>
		/// <returns></returns>
		public bool LoadAppSettings(string fromLocation)
		{
			XmlSerializer xmlSerializer = null;
			FileStream inStream = null;
			FileInfo fileToLoad;

			try
			{
				xmlSerializer = new XmlSerializer(typeof(CACrimeCountsClasses));

                // A null or empty folder means a lookup in the user profile. Any other value is
                // treated as a folder holding the config file.
                if (string.IsNullOrEmpty(fromLocation))
                {
                    _local = CAUtility.UsingLocalProfile(_userpath);

                    string location;
                    if (_local) 
                        location = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    else
                        location = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    location += _userpath + @"\" + _countsConfigName + ".config";
                    // When the user has no file yet, the common copy is copied in first. The
                    // directory is created beforehand because File.Copy does not create missing
                    // folders.
                    if (!File.Exists(location))
                    {
                        string commonLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        commonLocation += _userpath + @"\" + _countsConfigName + ".config";
                        if (File.Exists(commonLocation))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(location));
                            File.Copy(commonLocation, location);
                        }
                    }
                    fileToLoad = new FileInfo(location);
                }
                else
                {
                    // For an explicit folder a missing file is an error: a message is shown, false
                    // is returned, and nothing is created.
                    fileToLoad = new FileInfo(fromLocation + @"\" + _countsConfigName + ".config");
                    if (!fileToLoad.Exists)
                    {
                        MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst2", "CouldNotFindConfig1") + " " + fileToLoad.FullName + ". " + (string)_resourceManager.GetResource("CrimeAnalyst2", "CouldNotFindConfig2") ,(string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
                        return false;
                    }
                }

				// The profile path can still be missing when there was no common copy either. In
				// that case an empty list is created and written out.
				if(fileToLoad.Exists)
				{
					inStream = fileToLoad.OpenRead();
					CACrimeCountsClasses loadedClasses = (CACrimeCountsClasses)xmlSerializer.Deserialize(inStream);
					// Only the list is taken from the deserialized object; this instance keeps its
					// own _local and _userpath.
					this._classifications = loadedClasses.Classifications;
				}
				else
				{
					_classifications = new ArrayList();
					_settingsChanged = true;
					SaveAppSettings();
				}

				return true;
			}
			catch(Exception er)
			{
				// On any exception _classifications keeps whatever value it had before, and the
				// caller receives false.
				MessageBox.Show((string)_resourceManager.GetResource("CrimeAnalyst", "ErrorMessage") + (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle") + ".\n" + er.ToString(), (string)_resourceManager.GetResource("CrimeAnalyst", "ShortTitle"));
				return false;
			}
			finally
			{
				if (inStream != null)
					inStream.Close();
			}
		}

		#endregion
	}

	#endregion

}
