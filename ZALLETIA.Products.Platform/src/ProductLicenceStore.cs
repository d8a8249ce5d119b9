#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
#endregion

namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// Provides methods for managing product licences.
    /// </summary>
    public static class ProductLicenceStore
    {
        #region Constants

        /// <summary>
        /// ZALLETIA sub folder created under ApplicationData 
        /// </summary>
        private const string ZalletiaFolderName = @"ZALLETIA";
        /// <summary>
        /// The name of the licence store sub folder created under the ZalletiaFolderName.
        /// </summary>
        private const string LicenceStoreFolderName = @"LicenceStore";
        /// <summary>
        /// The licence store folder relative to an application data folder.
        /// </summary>
        private const string LicenceStore = ZalletiaFolderName + @"\LicenceStore";
        #endregion

        #region Fields
        /// <summary>
        /// Null means not yet resolved. An empty string means the folder was missing when first
        /// resolved, and that result stays cached for the life of the process.
        /// </summary>
        static string m_UserStoreFolder;
        static string m_AllUsersStoreFolder;
        static string m_ExpectedUserStoreFolder;

        #endregion

        #region Methods
        /// <summary>
        /// Determines if a <see cref="ProductLicence"/> exists in the store with the given name.
        /// </summary>
        /// <param name="licenceFileName">The short name of a licence file.</param>
        /// <returns>
        /// <c>true</c> if the licence file exists in the store; otherwise, <c>false</c>.
        /// </returns>
        public static bool LicenceExists(string licenceFileName)
        {
            bool exists = false;

            // A licence exists if it is found in either store, using the same lookup order as
            // GetLicenceFilePath.
            if (!String.IsNullOrEmpty(GetLicenceFilePath(licenceFileName)))
            {
                exists = true;
            }

            return exists;

        }

        /// <summary>
        /// Gets a valid <see cref="ProductLicence"/> licence file path from the licence store.
        /// </summary>
        /// <param name="licenceFileName">The short name of a licence file.</param>
        /// <returns></returns>
        /// <remarks>
        /// If a licence does not exist in the store, <c>null</c> is returned.
        /// </remarks>
        public static string GetLicenceFilePath(string licenceFileName)
        {
            // Stays null when the name is in neither store or neither store folder is known.
            string licenceFilePath = null;

            // The user store is checked first, so a user copy hides an all-users licence with the
            // same short name.
            if (!string.IsNullOrEmpty(UserStoreFolder))
            {
                string userPath = Path.Combine(UserStoreFolder, licenceFileName);
                if (File.Exists(userPath))
                {
                    licenceFilePath = userPath;
                }
            }

            // The all-users store is only consulted when the user store gave no match.
            if (String.IsNullOrEmpty(licenceFilePath) && !String.IsNullOrEmpty(AllUsersStoreFolder))
            {
                string allUsersPath = Path.Combine(AllUsersStoreFolder, licenceFileName);
                if (File.Exists(allUsersPath))
                {
                    licenceFilePath = allUsersPath;
                    
                }
            }

            return licenceFilePath;

        }

        /// <summary>
        /// Gets a <see cref="ProductLicence"/> by using the short file name of a licence.
        /// </summary>
        /// <param name="licenceFileName">The short name of a licence file.</param>
        /// <returns>A <see cref="ProductLicence"/> or null.</returns>
        /// <remarks>
        /// If the <see cref="ProductLicence"/> does not exist in the store, <c>null</c> is 
        /// returned.
        /// </remarks>
        #region ProductLicence

        public static ProductLicence GetLicence(string licenceFileName)
        {
            ProductLicence licence = null;
            string licenceFilePath = GetLicenceFilePath(licenceFileName);
            if(!String.IsNullOrEmpty(licenceFilePath))
            {
                licence = new ProductLicence(licenceFilePath); 
            }

            return licence;
        }

        /// <summary>
        /// Adds a <see cref="ProductLicence"/> to the licence store.
        /// </summary>
        /// <param name="licenceFilePath"></param>
        /// <returns>
        ///   <c>true</c> if the <see cref="ProductLicence"/> was successfully added; otherwise <c>false</c>. 
        /// </returns>
        /// <exception cref="System.ArgumentNullException">licenceFilePath was null</exception>
        /// <exception cref="System.IO.FileNotFoundException">licence file was not found</exception>
        /// <remarks>
        /// The licence file is placed in the user specific store.
        /// </remarks>
        public static bool AddLicence(string licenceFilePath)
        {
            return AddLicence(licenceFilePath, false);
        }

        /// <summary>
        /// Adds a <see cref="ProductLicence"/> to the licence store.
        /// </summary>
        /// <param name="licenceFilePath"></param>
        /// <param name="addToAllUsers"></param>
        /// <returns>
        ///   <c>true</c> if the <see cref="ProductLicence"/> was successfully added; otherwise <c>false</c>. 
        /// </returns>
        /// <exception cref="System.ArgumentNullException">licenceFilePath was null or an empty string</exception>
        /// <exception cref="System.IO.FileNotFoundException">licence file was not found</exception>
        public static bool AddLicence(string licenceFilePath, bool addToAllUsers)
        {
            bool successfulAdd = false;
            if (String.IsNullOrEmpty(licenceFilePath))
            {
                // Null and empty are both reported as ArgumentNullException here, whereas
                // RemoveLicence uses ArgumentException for an empty name.
                throw new ArgumentNullException("licenceFilePath", "Licence file path must be supplied");
            }

            if (!File.Exists(licenceFilePath))
            {
                throw new FileNotFoundException("Licence file not found", licenceFilePath);
            }
            // The licence is loaded before copying so the stored file takes its name from
            // LicenceFile rather than from the source path.
            ProductLicence productLicence = new ProductLicence(licenceFilePath);
            string shortLicenceFile = productLicence.LicenceFile;

            if (addToAllUsers)
            {
                // Returns false without copying when the folder cannot be confirmed after
                // creation.
                if (EnsureAllUsersStoreExists())
                {
                    // Overwrite is on, so adding a licence whose short name is already stored
                    // replaces that copy.
                    File.Copy(licenceFilePath, Path.Combine(AllUsersStoreFolder, shortLicenceFile), true);
                    successfulAdd = true;
                }
            }
            else
            {
                if (EnsureUserStoreExists())
                {
                    File.Copy(licenceFilePath, Path.Combine(UserStoreFolder, shortLicenceFile), true);
                    successfulAdd = true;
                }
            }
            return successfulAdd;
        }


        /// <summary>
        /// Ensures the user store exists.
        /// </summary>
        /// <remarks>
        /// The user store is created under the application data folder.
        /// </remarks>
        public static bool EnsureUserStoreExists()
        {
            bool storeExists = false;
            // Builds ApplicationData\ZALLETIA\LicenceStore, the same location
            // ExpectedUserStoreFolder computes.
            string zalletiaUserFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ZalletiaFolderName);
            if (!Directory.Exists(zalletiaUserFolder))
            {
                Directory.CreateDirectory(zalletiaUserFolder);
            }

            string userStoreFolder = Path.Combine(zalletiaUserFolder, LicenceStoreFolderName);
            if (!Directory.Exists(userStoreFolder))
            {
                Directory.CreateDirectory(userStoreFolder);
                // Caches the new path so UserStoreFolder returns it instead of a previously cached
                // empty string.
                m_UserStoreFolder = userStoreFolder;
            }

            // Checked on disk rather than assumed.
            storeExists = Directory.Exists(userStoreFolder);

            return storeExists;
        }

        /// <summary>
        /// Gets the licences in the store.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ProductLicence> GetLicences()
        {
            // CombinedStore yields user licences first, then all-users licences not hidden by a
            // same-named user file.
            return GetLicences(ProductLicenceStoreLocation.CombinedStore);
        }
        /// <summary>
        /// Gets the licences in the store.
        /// </summary>
        /// <param name="location">The location within the licence store.</param>
        /// <returns></returns>
        public static IEnumerable<ProductLicence> GetLicences(ProductLicenceStoreLocation location)
        {
            // This is an iterator. Folders are listed and files loaded only as the caller
            // enumerates, and again on each new enumeration.
            if (location == ProductLicenceStoreLocation.UserStore || location == ProductLicenceStoreLocation.CombinedStore)
            {
                if (!string.IsNullOrEmpty(UserStoreFolder))
                {
                    // Only *.xml files are treated as licences.
                    string[] filePaths = Directory.GetFiles(ProductLicenceStore.UserStoreFolder, @"*.xml");

                    foreach (string filePath in filePaths)
                    {
                        ProductLicence licence = new ProductLicence(filePath);
                        // Files that fail to load are skipped, and the enumeration continues.
                        if (licence.State != ProductLicenceState.FileNotLoaded)
                        {
                            yield return licence;
                        }
                    }
                }
            }

            if (location == ProductLicenceStoreLocation.AllUsersStore || location == ProductLicenceStoreLocation.CombinedStore)
            {
                if (!string.IsNullOrEmpty(AllUsersStoreFolder))
                {
                    string[] filePaths = Directory.GetFiles(ProductLicenceStore.AllUsersStoreFolder, @"*.xml");

                    foreach (string filePath in filePaths)
                    {
                        // An all-users file is yielded in three cases: there is no user store,
                        // only the all-users store was requested, or in combined mode no user file
                        // has the same name.
                        if (
                            string.IsNullOrEmpty(UserStoreFolder) || 
                            location == ProductLicenceStoreLocation.AllUsersStore || 
                            (location == ProductLicenceStoreLocation.CombinedStore && 
                            !File.Exists(Path.Combine(ProductLicenceStore.UserStoreFolder, Path.GetFileName(filePath)))))
                        {

                            ProductLicence licence = new ProductLicence(filePath);
                            if (licence.State != ProductLicenceState.FileNotLoaded)
                            {
                                yield return licence;
                            }
                        }
                    }
                }
            }


           
        }
        #endregion





        /// <summary>
        /// Removes the product licence from the store.
        /// </summary>
        /// <param name="licenceFileName">Short file name (no path) of the licence file to remove.</param>
        /// <exception cref="System.ArgumentNullException">licenceFileName was null</exception>
        /// <exception cref="System.ArgumentException">licenceFileName was an empty string</exception>
        /// <exception cref="FileNotFoundException">licenceFileName did not exist in the store</exception>
        #region void RemoveLicence(string)

        public static void RemoveLicence(string licenceFileName)
        {
            if (licenceFileName == null)
            {
                throw new ArgumentNullException("licenceFileName");
            }
            else if (licenceFileName == string.Empty)
            {
                throw new ArgumentException("licenceFileName is empty, it must contain a valid short licence file name");
            }
            
            // Deletes whichever file GetLicenceFilePath resolves. Removing a user copy therefore
            // makes a same-named all-users licence visible again.
            string fullFilePath = GetLicenceFilePath(licenceFileName);
            
            if (String.IsNullOrEmpty(fullFilePath))
            {
                throw new FileNotFoundException("Unable to find a licence file with the given name", licenceFileName);    
            }
            
            // Exceptions from File.Delete, such as lack of write access to the all-users store,
            // reach the caller.
            File.Delete(fullFilePath);
        }

        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Gets the user store folder.
        /// </summary>
        /// <value>The user store folder.</value>
        /// <remarks>
        /// This stores user specific product licence files under
        /// user application data i.e. 
        /// &lt;User Name&gt; Application Data/ZALLETIA/LicenceStore.
        /// If the folder does not exist an empty string is returned.
        /// </remarks>
        public static string UserStoreFolder
        {
            get
            {
                // Resolved once. When the folder is absent an empty string is cached, and only
                // EnsureUserStoreExists replaces it.
                if (m_UserStoreFolder == null)
                {
                    if (Directory.Exists(ExpectedUserStoreFolder))
                    {
                        m_UserStoreFolder = ExpectedUserStoreFolder;
                    }
                    else
                    {
                        m_UserStoreFolder = String.Empty;
                    }
                }
                return m_UserStoreFolder;
            }
        }
        /// <summary>
        /// Gets the all users store folder.
        /// </summary>
        /// <value>The user store folder.</value>
        /// <remarks>
        /// This is the default store under the assumption that licences that are installed under
        /// all users i.e. Documents and Settings/All Users/Application data/ZALLETIA/LicenceStore is all users 
        /// readable via application data.
        /// </remarks>
        public static string AllUsersStoreFolder
        {
            get
            {
                if (m_AllUsersStoreFolder == null)
                {
                    // CommonApplicationData\ZALLETIA\LicenceStore is the store shared by all
                    // users.
                    string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), LicenceStore);
                    if (Directory.Exists(path))
                    {
                        m_AllUsersStoreFolder = path;
                    }
                    else
                    {
                        m_AllUsersStoreFolder = string.Empty;
                    }
                }
                return m_AllUsersStoreFolder;
            }
        }

        /// <summary>
        /// Same steps as EnsureUserStoreExists, for the shared location. Exceptions from
        /// CreateDirectory are not caught and reach the caller of AddLicence.
        /// </summary>
        private static bool EnsureAllUsersStoreExists()
        {
            bool storeExists = false;
            string allUsersFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ZalletiaFolderName);
            if (!Directory.Exists(allUsersFolder))
            {
                Directory.CreateDirectory(allUsersFolder);
            }

            string allUErsStoreFolder = Path.Combine(allUsersFolder, LicenceStoreFolderName);
            if (!Directory.Exists(allUErsStoreFolder))
            {
                Directory.CreateDirectory(allUErsStoreFolder);
                // Replaces a cached empty string so AllUsersStoreFolder reports the new folder.
                m_AllUsersStoreFolder = allUErsStoreFolder;
            }
            storeExists = Directory.Exists(allUErsStoreFolder);
            return storeExists;
        }

        /// <summary>
        /// Gets the expected user store folder.
        /// </summary>
        /// <value>The expected user store folder.</value>
        /// <remarks>
        /// This doesn't check the store exists.
        /// </remarks>
        public static string ExpectedUserStoreFolder
        {
            get
            {
                if (m_ExpectedUserStoreFolder == null)
                {
                    // Computed from ApplicationData and cached without checking that the folder
                    // exists.
                    m_ExpectedUserStoreFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), LicenceStore);
                }
                return m_ExpectedUserStoreFolder;
            }
        }
        #endregion
    }
}
