/*
 * Gives each product type one lazily created, shared instance and exposes its name, description,
 * version, licence and settings through static properties. Every static accessor goes through
 * Product, which builds TProduct on first use. The instance asks the subclass's abstract Get
 * methods for licence and settings once, caches them, and throws if either comes back null.
 * Description, Name and Version call the abstract methods on each access, not the cached instance
 * properties.
 */
using System;

namespace ZALLETIA.Products.Platform
{
    public abstract class ProductBase<TProduct, TSettings, TLicence>
        where TProduct : ProductBase<TProduct, TSettings, TLicence>, new()
        where TSettings : ProductSettingsBase
        where TLicence : ProductLicence
    {
        #region Static properties

        /// <summary>
        /// Static fields of a generic class belong to each closed type, so every distinct
        /// TProduct/TSettings/TLicence combination keeps its own instance.
        /// </summary>
        private static TProduct m_Product = null;

        #endregion

        #region Instance properties

        private string m_ProductName = null;
        private string m_ProductDescription = null;
        private string m_ProductVersion = null;

        private TLicence m_ProductLicence = default(TLicence);
        private TSettings m_ProductSettings = default(TSettings);

        #endregion

        #region Abstract methods

        protected abstract TSettings GetSettings();

        protected abstract TLicence GetLicence();

        protected abstract string GetName();

        protected abstract string GetDescription();

        protected abstract string GetVersion();

        #endregion

        #region Constructors

        /// <summary>
        /// The new() constraint on TProduct means subclasses must still declare a public
        /// parameterless constructor for Product to create them.
        /// </summary>
        protected ProductBase()
        { }

        #endregion

        #region Static properties

        public static string Description
        {
            get
            {
                return ProductBase<TProduct, TSettings, TLicence>.Product.GetDescription();
            }
        }

        public static TLicence Licence
        {
           get
           {
               return ProductBase<TProduct, TSettings, TLicence>.Product.ProductLicence;
           }
        }

        public static string Name
        {
            get
            {
                return ProductBase<TProduct, TSettings, TLicence>.Product.GetName();
            }
        }

        public static TSettings Settings
        {
           get
           {
               return ProductBase<TProduct, TSettings, TLicence>.Product.ProductSettings;
           }
        }

        public static TProduct Product
        {
            get
            {
                // The instance is created on the first read of any static property. Later reads
                // return the same object.
                if (ProductBase<TProduct, TSettings, TLicence>.m_Product == null)
                {
                    ProductBase<TProduct, TSettings, TLicence>.m_Product = new TProduct();
                }

                return ProductBase<TProduct, TSettings, TLicence>.m_Product;
            }
        }

        public static string Version
        {
            get
            {
                return ProductBase<TProduct, TSettings, TLicence>.Product.GetVersion();
            }
        }

        #endregion

        #region Instance properties

        private string ProductName
        {
            get
            {
                // A null from GetName is not cached, so GetName runs again on the next read. The
                // description and version properties below follow the same rule.
                if (this.m_ProductName == null)
                {
                    this.m_ProductName = this.GetName();
                }

                return this.m_ProductName;
            }
        }

        private string ProductDescription
        {
            get
            {
                if (this.m_ProductDescription == null)
                {
                    this.m_ProductDescription = this.GetDescription();
                }

                return this.m_ProductDescription;
            }
        }

        private string ProductVersion
        {
            get
            {
                if (this.m_ProductVersion == null)
                {
                    this.m_ProductVersion = this.GetVersion();
                }
                return this.m_ProductVersion;
            }
        }

        private TLicence ProductLicence
        {
            get
            {
                // GetLicence runs only while no licence is cached. Once it returns a licence, that
                // same object is returned on every later read.
                if (this.m_ProductLicence == null)
                {
                    this.m_ProductLicence = this.GetLicence();

                    // A null licence is never stored. The exception leaves the field null, so the
                    // next read calls GetLicence again instead of returning null.
                    if (this.m_ProductLicence == null)
                    {
                        throw new System.NullReferenceException(typeof(TLicence).Name + ".GetLicence() returned null. Product licensing is invalid.");
                    }
                }
                return this.m_ProductLicence;
            }
        }

        /// <summary>
        /// This is the only public instance property. It follows the same rule as the licence:
        /// GetSettings is called once on success, and a null result throws without being cached.
        /// </summary>
        public TSettings ProductSettings
        {
            get
            {
                if (this.m_ProductSettings == null)
                {
                    this.m_ProductSettings = this.GetSettings();

                    if (this.m_ProductSettings == null)
                    {
                        throw new System.NullReferenceException(typeof(TLicence).Name + ".GetSettings() returned null. Product settings are invalid.");
                    }
                }
                return this.m_ProductSettings;
            }
        }

        #endregion    
    }

    
}
