using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZALLETIA.Products.Platform.Encryption
{
	/// <summary>
	/// This class uses a symmetric key algorithm (Rijndael/AES) to encrypt and 
	/// decrypt data. As long as encryption and decryption routines use the same
	/// parameters to generate the keys, the keys are guaranteed to be the same.
	/// </summary>
    /// <remarks>
    /// To use this class add the following symetric keys to the config file. e.g.<br />
    /// &lt;add key="SaltValue" value="XXXXXXXXXXXXXXXXXXXXXX" /&gt;<br />
    /// &lt;add key="HashAlgorithm" value="SHA1" /&gt;<br />
    /// &lt;add key="PasswordIterations" value="NN" /&gt;<br />
    /// &lt;add key="KeySize" value="256" /&gt;<br />
    /// &lt;add key="InitVector" value="YYYYYYYYYYYYYY" /&gt;<br />
    /// </remarks>
	public class RijndaelSimple
	{
		#region Public Methods

		/// <summary>
		/// Encrypts specified plaintext using Rijndael symmetric key algorithm
		/// and returns a base64-encoded result.
		/// </summary>
		/// <param name="plainText">
		/// Plaintext value to be encrypted.
		/// </param>
        /// <param name="passPhrase">
        /// Passphrase from which a pseudo-random password will be derived. The
        /// derived password will be used to generate the encryption key.
        /// </param>
        /// <param name="saltValue">
        /// Salt value is a string value joined with the passPhrase in calculating
        /// the password. It is treated as an ASCII string.
        /// </param>
        /// <param name="hashAlgorithm">
        /// Hash algorithm used to generate password, e.g. "SHA1".
        /// </param>
        /// <param name="passwordIterations">
        /// Number of iterations used to generate password.
        /// </param>
        /// <param name="initVector">
        /// Initial vector (or IV). This value is required to encrypt the
        /// first block of plaintext data. For RijndaelManaged class IV must be
        /// exactly 16 ASCII characters long.
        /// </param>
        /// <param name="keySize">
        /// Size of encryption key in bits.
        /// </param>
		/// <returns>
		/// Encrypted value formatted as a base64-encoded string.
		/// </returns>
		public static string Encrypt(string   plainText,
                                     string   passPhrase,
                                     string   saltValue,
                                     string   hashAlgorithm,
                                     int      passwordIterations,
                                     string   initVector,
                                     int      keySize)
		{
			// Convert strings into byte arrays.
			byte[] initVectorBytes; 
			// Non-ASCII characters become '?'. With the default 128-bit block size the IV must be
			// exactly 16 bytes, or CreateEncryptor throws.
			initVectorBytes = Encoding.ASCII.GetBytes(initVector);

			byte[] saltValueBytes; 
			saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

			// Convert our plaintext into a byte array.
			// Let us assume that plaintext contains UTF8-encoded characters.
			byte[] plainTextBytes;
			plainTextBytes = Encoding.UTF8.GetBytes(plainText);

			// First, we must create a password, from which the key will be 
			// derived. This password will be generated from the specified 
			// passphrase and salt value. The password will be created using
			// the specified hash algorithm. Password creation can be done in
			// several iterations.
			PasswordDeriveBytes password;
			// The same passphrase, salt, hash name and iteration count always give the same bytes.
			// This is the only thing that lets Decrypt rebuild the same key.
			password = new PasswordDeriveBytes(passPhrase, 
                                               saltValueBytes, 
                                               hashAlgorithm, 
                                               passwordIterations);

			// Use the password to generate pseudo-random bytes for the encryption
			// key. Specify the size of the key in bytes (instead of bits).
			byte[] keyBytes = password.GetBytes(keySize / 8);

			// Create uninitialized Rijndael encryption object.
			RijndaelManaged symetricKey;
			symetricKey = new RijndaelManaged();

			// It is reasonable to set encryption mode to Cipher Block Chaining
			// (CBC). Use default options for other symmetric key parameters.
			symetricKey.Mode = CipherMode.CBC;
            
			// Generate encryptor from the existing key bytes and initialization 
			// vector. Key size will be defined based on the number of the key 
			// bytes.
			ICryptoTransform encryptor;
			// The key length selects the key size, e.g. keySize 256 gives 32 key bytes. Only 16,
			// 24 or 32 bytes are valid here.
			encryptor = symetricKey.CreateEncryptor(keyBytes, initVectorBytes);

			// Define memory stream which will be used to hold encrypted data.
			MemoryStream memoryStream;
			memoryStream = new MemoryStream();                  

			// Define cryptographic stream (always use Write mode for encryption).
			CryptoStream cryptoStream;
			// FlushFinalBlock pads to the 16-byte block using the default PKCS7 padding, so a
			// whole extra block is added when the input is already aligned. For example, 20
			// plaintext bytes become 32 ciphertext bytes, which is 44 base64 characters.
			cryptoStream = new CryptoStream(memoryStream, 
                                            encryptor,
                                            CryptoStreamMode.Write);
			// Start encrypting.
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

			// Finish encrypting.
			cryptoStream.FlushFinalBlock();

			// Convert our encrypted data from a memory stream into a byte array.
			byte[] cipherTextBytes = memoryStream.ToArray();

			// Close both streams.
			memoryStream.Close();
			cryptoStream.Close();

			// Convert encrypted data into a base64-encoded string.
			string result = Convert.ToBase64String(cipherTextBytes);
			// The output contains no IV or salt, so Decrypt must be given exactly the same
			// parameters.
			return result;
		}

		/// <summary>
		/// Decrypts specified ciphertext using Rijndael symmetric key algorithm.
		/// </summary>
		/// <param name="cipherText">
		/// Base64-formatted ciphertext value.
		/// </param>
        /// <param name="passPhrase">
        /// Passphrase from which a pseudo-random password will be derived. The
        /// derived password will be used to generate the encryption key.
        /// </param>
        /// <param name="saltValue">
        /// Salt value used along with passphrase to generate password. It is
        /// treated as an ASCII string.
        /// </param>
        /// <param name="hashAlgorithm">
        /// Hash algorithm used to generate password, e.g. "SHA1".
        /// </param>
        /// <param name="passwordIterations">
        /// Number of iterations used to generate password.
        /// </param>
        /// <param name="initVector">
        /// Initial vector (or IV). This value is required to encrypt the
        /// first block of plaintext data. For RijndaelManaged class IV must be 
        /// exactly 16 ASCII characters long.
        /// </param>
        /// <param name="keySize">
        /// Size of encryption key in bits. Allowed values are: 128, 192, and 256.
        /// </param>
		/// <returns>
		/// Decrypted string value.
		/// </returns>
		/// <exception cref="System.Exception">Thrown when decryption fails.</exception>
		public static string Decrypt(string   cipherText,
                                     string   passPhrase,
                                     string   saltValue,
                                     string   hashAlgorithm,
                                     int      passwordIterations,
                                     string   initVector,
                                     int      keySize) 
		{
			// Every failure, such as invalid base64, a wrong key or bad padding, is rethrown as
			// one Exception with the original kept as the inner exception.
			try
			{
				// Convert strings defining encryption key characteristics into byte
				// arrays. Let us assume that strings only contain ASCII codes.
			    byte[] initVectorBytes;
				initVectorBytes = Encoding.ASCII.GetBytes(initVector);

			    byte[] saltValueBytes;
				saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

				// Convert our ciphertext into a byte array.
			    byte[] cipherTextBytes;
				// Throws FormatException for text that is not valid base64, which the catch below
				// wraps.
				cipherTextBytes = Convert.FromBase64String(cipherText);

				// First, we must create a password, from which the key will be 
				// derived. This password will be generated from the specified 
				// passphrase and salt value. The password will be created using
				// the specified hash algorithm. Password creation can be done in
				// several iterations.
			    PasswordDeriveBytes password;
				password = new PasswordDeriveBytes(passPhrase, 
                                                   saltValueBytes, 
                                                   hashAlgorithm, 
                                                   passwordIterations);

				// Use the password to generate pseudo-random bytes for the encryption
				// key. Specify the size of the key in bytes (instead of bits).
			    byte[] keyBytes;
				// The key only matches the one Encrypt used when all five derivation inputs are
				// identical.
				keyBytes = password.GetBytes(keySize / 8);

				// Create uninitialized Rijndael encryption object.
			    RijndaelManaged symetricKey;
				symetricKey = new RijndaelManaged();

				// It is reasonable to set encryption mode to Cipher Block Chaining
				// (CBC). Use default options for other symmetric key parameters.
				symetricKey.Mode = CipherMode.CBC;

				// Generate decryptor from the existing key bytes and initialization 
				// vector. Key size will be defined based on the number of the key 
				// bytes.
			    ICryptoTransform decryptor;
				decryptor = symetricKey.CreateDecryptor(keyBytes, initVectorBytes);

				// Define memory stream which will be used to hold encrypted data.
				MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

				// Define cryptographic stream (always use Read mode for decryption).
			    CryptoStream cryptoStream;
				cryptoStream = new CryptoStream(memoryStream, 
                                                decryptor,
                                                CryptoStreamMode.Read);

				// Since at this point we don't know what the size of decrypted data
				// will be, allocate the buffer long enough to hold ciphertext;
				// plaintext is never longer than ciphertext.
			    byte[] plainTextBytes;
				// Padding is removed on read, so the plaintext always fits in a buffer the size of
				// the ciphertext.
				plainTextBytes = new byte[cipherTextBytes.Length];

				// Start decrypting.
			    int decryptedByteCount;
				// The returned count is the true plaintext length; the rest of the buffer stays
				// zero.
				decryptedByteCount = cryptoStream.Read(plainTextBytes, 
                                                       0, 
                                                       plainTextBytes.Length);

				// Close both streams.
				memoryStream.Close();
				cryptoStream.Close();

				// Convert decrypted data into a string. 
				// Let us assume that the original plaintext string was UTF8-encoded.
			    string plainText;
				// Decodes only the counted bytes, so the unused zero bytes at the end are
				// excluded.
				plainText = Encoding.UTF8.GetString(plainTextBytes, 
                                                    0, 
                                                    decryptedByteCount);

				// Return decrypted string.   
				return plainText;
			}
			catch(Exception exception)
			{
				throw new Exception("Error whilst decrypting.", exception);
			}
		}
		#endregion Public Methods
	}
}
