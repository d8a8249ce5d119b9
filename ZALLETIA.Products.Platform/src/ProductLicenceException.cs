using System;

namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// An error in handling a <see cref="ProductLicence"/>.
    /// </summary>
    public class ProductLicenceException : Exception
    {
        public ProductLicenceException(string message)
            : base(message)
        {
        }

        public ProductLicenceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// An error in reading a licence file.
    /// </summary>
    public class ProductLicenceFileException : ProductLicenceException
    {
        public ProductLicenceFileException(string message)
            : base(message)
        {
        }

        public ProductLicenceFileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
