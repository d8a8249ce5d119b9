using System;
using System.IO;
using System.Security.Cryptography;

namespace ZALLETIA.Products.Platform.Encryption
{
	/// <summary>
	/// Provide decryption services.
	/// </summary>
	/// <remarks>Uses <see cref="Stream"/> and <see cref="Byte"/> management to implement <see cref="TripleDES"/> Decryption</remarks>
	public class Decryptor
	{
		#region Private members

		///<summary>
		///Initialization vector to seed the cypher.
		///</summary>
		private byte[] initVec;

		#endregion
		/// <summary>
		/// Constructor to initialise the  class
		/// </summary>
		public Decryptor()
		{
		}

		#region Public Services
        /// <summary>
        /// Performs the core decryption behaviour held by <see cref="Decryptor"/>.
        /// </summary>
        /// <param name="bytesData">A byte array containing content formerly encrypted by the <see cref="Encryptor"/> class.</param>
        /// <param name="bytesKey">A byte array containing the key for decryption.</param>
        /// <returns>A <see cref="byte"/> array representing decrypted data.</returns>
        public byte[] Decrypt(byte[] bytesData, byte[] bytesKey)
		{
			MemoryStream ms = new MemoryStream();
			// The IV must be set on the transformer before GetCryptoServiceProvider, which reads
			// it when building the decryptor. It has to be the IV the Encryptor used for this
			// data.
			DecryptTransformer decryptTransformer = new DecryptTransformer();

			// pass initial vector to transform
			decryptTransformer.IV = this.initVec;

			// get TripleDES cryptoServiceProvider 
			ICryptoTransform tdes = decryptTransformer.GetCryptoServiceProvider(bytesKey);

			// instantiate CryptotooStream to process the decryption
			CryptoStream decStream = new CryptoStream(ms, tdes, CryptoStreamMode.Write);
			// Only write failures are rewrapped, and they keep just the message text. Errors from
			// FlushFinalBlock, where the last block and its padding are processed, propagate as
			// thrown.
			try
			{
				// decrypt info and assign to memory stream
				decStream.Write(bytesData, 0, bytesData.Length);
			}
			catch (Exception exp)
			{
				throw new Exception("Error while writing encrypted data to the stream: \n" + exp.Message);
			}

			// finish final block of decryption
			decStream.FlushFinalBlock();

			// Closing also closes the MemoryStream, but ToArray still returns its contents.
			decStream.Close();

			// after a successful decryption save decrypted bytes array and return it to the caller to be converted to string
			return ms.ToArray();
		}
		#endregion

		#region public properties
		/// <summary>
		/// Sets a value indicating the IV used to Seed the Cypher
		/// </summary>
		public byte[] IV
		{
			set
			{
				this.initVec = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Internal class to control and manage actual transformation
	/// using Triple DES.
	/// </summary>
	internal class DecryptTransformer
	{
		#region Private members
		private byte[] initVec;
		#endregion
		/// <summary>
		/// Constructor
		/// </summary>
		internal DecryptTransformer()
		{
		}

		/// <summary>
		/// Creates a Triple DES decryptor for the specified key and the current IV.
		/// </summary>
		/// <param name="bytesKey">The decryption key.</param>
		/// <returns>The decryptor transform.</returns>
		internal ICryptoTransform GetCryptoServiceProvider(byte[] bytesKey)
		{
			// instantiate TripleDES crypto service provider
			TripleDES tDes = new TripleDESCryptoServiceProvider();
			// CBC matches the mode Encryptor uses, and the key and IV must match those used there.
			tDes.Mode = CipherMode.CBC;

			// create cryptotransform (decryptor) object
			return tDes.CreateDecryptor(bytesKey, this.initVec);
		}

		/// <summary>
		/// Sets the IV used to seed the cypher.
		/// </summary>
		internal byte[] IV
		{
			set
			{
				this.initVec = value;
			}
		}
	}
}
