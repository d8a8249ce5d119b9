using System;
using System.IO;
using System.Security.Cryptography;

namespace ZALLETIA.Products.Platform.Encryption
{
	/// <summary>
	/// Provide encryption services.
	/// </summary>
	/// <remarks>Uses <see cref="Stream"/> and <see cref="Byte"/> management to implement <see cref="TripleDES"/> Encryption</remarks>
	public class Encryptor
	{
		#region private members


		///<summary>
		///Encryption initialization vector to seed the cypher.
		///</summary>
		private byte[] initVec;

		/// <summary>
		/// Whether <see cref="initVec"/> was assigned through <see cref="IV"/> since the last encryption.
		/// </summary>
		private bool initVecAssigned;

		/// <summary>
		/// Encryption key used to encypher the cyper.
		/// </summary>
		private byte[] encKey;

		#endregion // private members

		/// <summary>
		/// Default constructor
		/// </summary>
		public Encryptor()
		{
		}

		#region public Methods
        /// <summary>
        /// Performs the core encryption behaviour held by <see cref="Encryptor"/>.
        /// </summary>
        /// <param name="bytesData">The data to be encrypted.</param>
        /// <param name="bytesKey">The bytes of the Server Key specific to the Client Key</param>
        /// <returns>The encrypted data.</returns>
        public byte[] Encrypt(byte[] bytesData, byte[] bytesKey)
		{
			// instantiate memory stream to hold  encrypted data
			MemoryStream ms = new MemoryStream();
			EncryptTransformer encryptTransformer = new EncryptTransformer();

			// set initvector; a new one is generated unless one was assigned for this call
			encryptTransformer.IV = this.initVecAssigned ? this.initVec : null;
			// The flag is cleared so an assigned IV applies to this one call only. Later calls
			// generate a fresh IV unless IV is set again.
			this.initVecAssigned = false;

			// get TripleDES cryptoServiceProvider with a key
			ICryptoTransform tdes = encryptTransformer.GetCryptoServiceProvider(bytesKey);

			// instantiate CryptotoStream to process the encryption
			CryptoStream encStream = new CryptoStream(ms, tdes, CryptoStreamMode.Write);

			try
			{
				// encrypt info and assign to memory stream
				encStream.Write(bytesData, 0, bytesData.Length);
			}
			catch (Exception exp)
			{
				// Only write failures are rewrapped, and they keep just the message text.
				throw new Exception("Error while writing encrypted data to the stream: \n" + exp.Message);
			}

			// if key was not defined, get generated key and IV and save them as an object and array respectively
			this.encKey = encryptTransformer.Key;
			// Afterwards Key and IV expose the values actually used, including generated ones, and
			// a caller must keep both to decrypt. Reading IV does not re-arm it for the next call.
			this.initVec = encryptTransformer.IV;

			// finish final block of encryption
			encStream.FlushFinalBlock();
			encStream.Close();

			// if encryption was successful save encryption info to memory stream and return it as byte[] to the caller
			// to be later proccessed
			return ms.ToArray();
		}
		#endregion // public Methods

		#region public properties
		/// <summary>
		/// Gets or sets a value indicating the IV used to Seed the Cypher
		/// </summary>
		public byte[] IV
		{
			get
			{
				return this.initVec;
			}
			set
			{
				this.initVec = value;
				// Assigning null clears the flag, so the next call generates an IV.
				this.initVecAssigned = value != null;
			}
		}

		/// <summary>
		/// Gets a value indicating the Key used to Seed the Cypher
		/// </summary>
		public byte[] Key
		{
			get
			{
				return this.encKey;
			}
		}

		#endregion // public Properties
	}

	/// <summary>
	/// Internal class to control and manage actual transformation
	/// using Triple DES.
	/// </summary>
	internal class EncryptTransformer
	{
		#region private members
		private byte[] initVec;
		private byte[] encKey;
		#endregion // private members

		/// <summary>
		/// Constructor
		/// </summary>
		internal EncryptTransformer()
		{
		}

		/// <summary>
		/// Instantiates and returns an initialzed <see cref="System.Security.Cryptography.TripleDES"/>.
		/// </summary>
		/// <param name="bytesKey">The encryption key, or null to generate one.</param>
		/// <returns>The encryptor transform.</returns>
		internal ICryptoTransform GetCryptoServiceProvider(byte[] bytesKey)
		{
			// instantiate TripleDES crypto service provider
			TripleDES tDes = new TripleDESCryptoServiceProvider();
			// CBC must match Decryptor. For a null key or IV, reading Key or IV on the new
			// provider yields a randomly generated value, which is recorded so Encrypt can expose
			// it.
			tDes.Mode = CipherMode.CBC;

			// check if key was defined, if not generate new
			if (bytesKey == null)
			{
				// generate new key if no key is specified
				this.encKey = tDes.Key;
			}
			else
			{
				// use key that was specified
				tDes.Key = bytesKey;
				this.encKey = tDes.Key;
			}

			// check if iv/initialization vector was defined, if not use default
			if (this.initVec == null)
			{
				this.initVec = tDes.IV;
			}
			else
			{
				// An assigned IV must be 8 bytes, the TripleDES block size, or the setter throws.
				tDes.IV = this.initVec;
			}

			// create cryptotransform (encryptor) object
			return tDes.CreateEncryptor();
		}

		/// <summary>
		/// Gets or sets a value indicating the IV used to Seed the Cypher
		/// </summary>
		internal byte[] IV
		{
			get
			{
				return this.initVec;
			}
			set
			{
				this.initVec = value;
			}
		}

		/// <summary>
		/// Gets a value indicating the Key used to Seed the Cypher
		/// </summary>
		internal byte[] Key
		{
			get
			{
				return this.encKey;
			}
		}

	}
}
