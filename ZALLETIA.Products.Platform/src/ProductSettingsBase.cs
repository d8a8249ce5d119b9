#region Using Directives
using System;
using System.Collections.Generic;
using ZALLETIA.Products.Platform.IO;
#endregion

namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// Holds information about a particular version of a Desktop Product. 
    /// </summary>
    /// <remarks>
    /// This should be sub classed by a <see cref="Product"/>, to give it a set of 
    /// permentant settings, such as File locations and binding locations.
    /// </remarks>
    public abstract class ProductSettingsBase
    {
        #region Fields
        string m_InstallFolder;
        string m_BinFolder;
        string m_ConfigFolder;
        SupportBindings m_SupportBindings;
        #endregion

        #region Constructors

        /// <summary>
        /// Bin and config folders go through PathHelper with the install folder as base; the
        /// install folder itself is kept as passed in.
        /// </summary>
        protected ProductSettingsBase(string installFolder, string binFolder, string configFolder, SupportBindings supportBindings)
        {
            m_InstallFolder = installFolder;
            m_BinFolder = PathHelper.GetAbsolutePath(binFolder, installFolder);
            m_ConfigFolder = PathHelper.GetAbsolutePath(configFolder, installFolder);
            m_SupportBindings = supportBindings;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the product install folder.
        /// </summary>
        /// <value>The install folder of the product.</value>
        public virtual string InstallFolder
        {
            get { return m_InstallFolder; }
        }

        /// <summary>
        /// Gets the bin folder.
        /// </summary>
        /// <value>The bin folder.</value>
        public virtual string BinFolder
        {
            get { return m_BinFolder; }
        }

        /// <summary>
        /// Gets the config folder.
        /// </summary>
        /// <value>The config folder.</value>
        /// <remarks>
        /// Folder where configuration files are typicallt stored.
        /// </remarks>
        public virtual string ConfigFolder
        {
            get { return m_ConfigFolder; }
        }

        /// <summary>
        /// Gets the support bindings.
        /// </summary>
        /// <value>The support bindings.</value>
        public SupportBindings SupportBindings
        {
            get { return m_SupportBindings; }
        }
        #endregion        

        /// <summary>
        /// A static pool of <see cref="ProductSettingsBase"/> sub classes.
        /// </summary>
        private static Dictionary<Type, ProductSettingsBase> m_EnvironmentConstantsPool = new Dictionary<Type, ProductSettingsBase>();

        #region <ProductSettingsBase>
    
        /// <summary>
        /// Returns one shared instance per settings type. It is created on first request with the
        /// parameterless constructor and reused afterwards, so every caller sees the same object.
        /// </summary>
        public static T GetProductSettings<T>() where T : ProductSettingsBase, new()
        {
            T environmentConstants;
            environmentConstants = null;
            if (m_EnvironmentConstantsPool.ContainsKey(typeof(T)))
            {
                environmentConstants = (T)m_EnvironmentConstantsPool[typeof(T)];
            }
            else
            {
                environmentConstants = new T();
                // Keyed by GetType(), which for an object made by new T() equals typeof(T), so the
                // ContainsKey check above finds it on the next call.
                m_EnvironmentConstantsPool.Add(environmentConstants.GetType(), environmentConstants);
            }
            return environmentConstants;
        }

        #endregion
    }
}
