using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core.Cryptography
{
	/// <summary>
	/// Encrypts and decrypts strings with AES, using a key derived from a unique identifier and a salt.
	/// </summary>
	public sealed class EncryptionUtility : BaseModel, IEncryptionUtility
	{
		#region Variables: Private Constants
		/// <summary>
		/// Initial, Uncompressed encryption version.
		/// </summary>
		private const byte ENCRYPTION_VERSION = 0x1;
		/// <summary>
		/// byte value with which to add to the <see cref="ENCRYPTION_VERSION"/>
		/// to indicate the data needs to be decompressed once decrypted.
		/// </summary>
		private const byte COMPRESSION_VERSION_OFFSET = 0x32;
		/// <summary>
		/// Compressed Encryption Version.
		/// </summary>
		private const byte COMPRESSED_ENCRYPTION_VERSION = 0x33;
		/// <summary>
		/// The encryption vector size in bytes (16 bytes).
		/// </summary>
		private const int ENCRYPTION_VECTOR_SIZE = 16;
		/// <summary>
		/// The version size in bytes size (1 byte).
		/// </summary>
		private const int VERSION_SIZE = 1;
		/// <summary>
		/// The number of iterations used when deriving the encryption key.
		/// </summary>
		private const int KEY_DERIVATION_ITERATIONS = 1031;
		#endregion

		#region EncryptionDao Implementation
		/// <summary>
		/// Encrypt the given unencrypted string.
		/// </summary>
		/// <param name="toEncrypt">
		/// The decrypted string to encrypt.
		/// </param>
		/// <param name="uniqueId">
		/// The unique identifier from which to draw the data to encrypt,
		/// and to further add to the hash.
		/// </param>
		/// <param name="salt">
		/// A salt to introduce additional complexity in the encryption key.  Required.
		/// </param>
		/// <returns>
		/// An encrypted version of the <paramref name="toEncrypt"/> string.
		/// </returns>
		public string EncryptData(string toEncrypt, Guid uniqueId, string salt)
		{
			s_Log.DebugFormat("EncryptData() method entry.");

			// Empty input returns null before the guards run, so an invalid id or salt is not
			// checked in that case.
			if (string.IsNullOrWhiteSpace(toEncrypt))
			{
				s_Log.DebugFormat("EncryptData() method exit - no work.");
				return (null);
			}

			Guard.AreNotEqual(uniqueId, Guid.Empty, nameof(uniqueId), "Unique ID cannot be Guid.Empty.");
			Guard.IsNotNullOrWhiteSpace(salt, nameof(salt));

			// Output layout before base64: one version byte, then the 16-byte IV, then the AES
			// ciphertext. DecryptData relies on this order.
			var encryptedBytes = new List<byte>(1024);

			encryptedBytes.Add(ENCRYPTION_VERSION);
			// A fresh random IV per call makes equal plaintexts encrypt differently. It is stored
			// in clear because decryption needs it.
			byte[] encryptionVector = GenerateEncryptionVector();
			encryptedBytes.AddRange(encryptionVector);

			using (var aesAlg = Aes.Create())
			{
				if (aesAlg == null)
				{
					throw new InvalidOperationException("The aesAlg object is null.");
				}

				// Version 1 encryption.
				aesAlg.Key = Generate256BitEncryptionKey(uniqueId, salt, ENCRYPTION_VERSION);
				aesAlg.IV = encryptionVector;

				// Create an encryptor to perform the stream transform.
				using (var memStream = new MemoryStream())
				{
					using (var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV))
					{
						using (var cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
						{
							// Disposing the writer flushes it and closes the CryptoStream, which
							// writes the final padded block. Read memStream only after these
							// blocks end.
							using (var streamWriter = new StreamWriter(cryptoStream))
							{
								streamWriter.Write(toEncrypt);
							}
						}
					}

					// ToArray still works on the MemoryStream after the CryptoStream has closed
					// it.
					encryptedBytes.AddRange(memStream.ToArray());
				}
			}

			string base64 = Convert.ToBase64String(encryptedBytes.ToArray());
			s_Log.DebugFormat("EncryptData() method exit.");
			return (base64);
		}//end EncryptData()

		public string EncryptDataWithCompression(string toEncrypt, Guid uniqueId, string salt)
		{
			s_Log.DebugFormat("EncryptDataWithCompression() method entry.");
			if (string.IsNullOrWhiteSpace(toEncrypt))
			{
				s_Log.DebugFormat("EncryptDataWithCompression() method exit - no work.");
				return null;
			}

			// Strings under 128 characters use the uncompressed format with version byte 0x1.
			// DecryptData reads both formats.
			if (toEncrypt.Length < 128)
			{
				// No compression for small strings.
				return EncryptData(toEncrypt, uniqueId, salt);
			}

			Guard.AreNotEqual(uniqueId, Guid.Empty, nameof(uniqueId), "Unique ID cannot be Guid.Empty.");
			Guard.IsNotNullOrWhiteSpace(salt, nameof(salt));

			var encryptedBytes = new List<byte>(1024);

			// 0x33 is ENCRYPTION_VERSION 0x1 plus COMPRESSION_VERSION_OFFSET 0x32. Decryption
			// subtracts 0x32 to get key version 1.
			encryptedBytes.Add(COMPRESSED_ENCRYPTION_VERSION);
			byte[] encryptionVector = GenerateEncryptionVector();
			encryptedBytes.AddRange(encryptionVector);

			using (var cryptoService = Aes.Create())
			{
				if (cryptoService == null)
				{
					throw new InvalidOperationException("The aesAlg object is null.");
				}

				// Version 1 encryption.
				cryptoService.Key = Generate256BitEncryptionKey(uniqueId, salt, ENCRYPTION_VERSION);
				cryptoService.IV = encryptionVector;

				// Create an encryptor to perform the stream transform.
				using (var memStream = new MemoryStream())
				{
					using (var encryptor = cryptoService.CreateEncryptor(cryptoService.Key, cryptoService.IV))
					{
						using (var cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
						{
							// The main difference between encrypting and encrypting with compression are these two lines.
							using (Stream incomingStream = new MemoryStream(Encoding.UTF8.GetBytes(toEncrypt)))
							{
								// leaveOpen keeps the CryptoStream open while the Deflate stream
								// flushes its tail. The CryptoStream's own using then writes the
								// final block, so compression must finish first.
								using (var compressionStream = new DeflateStream(cryptoStream, CompressionLevel.Fastest, leaveOpen: true))
								{
									incomingStream.CopyTo(compressionStream);
								}
							}
						}
					}

					byte[] encryptedBuffer = memStream.ToArray();
					encryptedBytes.EnsureAdditionalCapacity(encryptedBuffer.Length);
					encryptedBytes.AddRange(encryptedBuffer);
				}
			}

			string base64 = Convert.ToBase64String(encryptedBytes.ToArray());
			s_Log.DebugFormat("EncryptData() method exit.");
			return base64;
		}//end EncryptDataWithCompression()

		/// <summary>
		/// Decrypt the given encrypted string.
		/// </summary>
		/// <param name="toDecrypt">
		/// The encrypted string to decrypt.
		/// </param>
		/// <param name="uniqueId">
		/// The unique identifier from which to draw the data to encrypt
		/// and to hash for encryption.
		/// </param>
		/// <param name="salt">
		/// A salt to introduce additional complexity in the encryption key.  Required.
		/// </param>
		/// <returns>
		/// A decrypted version of the <paramref name="toDecrypt"/> string.
		/// </returns>
		public string DecryptData(string toDecrypt, Guid uniqueId, string salt)
		{
			return DecryptData(s_Log, toDecrypt, uniqueId, salt);
		}//end DecryptData()
		
		public static string DecryptData(ILog logger, string toDecrypt, Guid uniqueId, string salt)
		{
			logger.DebugFormat("DecryptData() method entry.");

			if (string.IsNullOrWhiteSpace(toDecrypt))
			{
				logger.DebugFormat("DecryptData() method exit - no work.");
				return (null);
			}

			Guard.AreNotEqual(uniqueId, Guid.Empty, nameof(uniqueId), "Unique ID cannot be Guid.Empty.");
			Guard.IsNotNullOrWhiteSpace(salt, nameof(salt));

			// These reads are outside the try. Malformed base64, or fewer than 17 decoded bytes,
			// throws to the caller instead of returning null.
			byte[] base64Bytes = Convert.FromBase64String(toDecrypt);
			byte encryptionVersion = base64Bytes[0];
			var encryptionVector = new byte[ENCRYPTION_VECTOR_SIZE];
			Array.Copy(base64Bytes, VERSION_SIZE, encryptionVector, 0, ENCRYPTION_VECTOR_SIZE);
			// 1 version byte + 16 IV bytes = 17, where the ciphertext starts.
			const int BYTE_OFFSET = VERSION_SIZE + ENCRYPTION_VECTOR_SIZE;

			var decryptedValue = toDecrypt;
			try
			{
				// For example, 49 decoded bytes leave 49 - 1 - 16 = 32 bytes of ciphertext.
				int bytesToCopy = base64Bytes.Length - VERSION_SIZE - ENCRYPTION_VECTOR_SIZE;
				using (var memStream = new MemoryStream(bytesToCopy))
				{
					memStream.Write(base64Bytes, BYTE_OFFSET, bytesToCopy);
					// Rewinds the stream so the CryptoStream reads the ciphertext from its start.
					memStream.Seek(0, SeekOrigin.Begin);

					using (var aesAlg = Aes.Create())
					{
						if (aesAlg == null)
						{
							throw new InvalidOperationException("The aesAlg object is null.");
						}

						bool useCompression = false;
						// Any version above 0x32 is treated as compressed. For 0x33, 0x33 - 0x32
						// gives key version 1.
						if (encryptionVersion > COMPRESSION_VERSION_OFFSET)
						{
							// Version 1 with Compression encryption.
							aesAlg.Key = Generate256BitEncryptionKey(uniqueId, salt, (byte)(encryptionVersion - COMPRESSION_VERSION_OFFSET));
							useCompression = true;
						}
						else
						{
							// Version 1 encryption.
							aesAlg.Key = Generate256BitEncryptionKey(uniqueId, salt, encryptionVersion);
						}

						aesAlg.IV = encryptionVector;

						// Create a decryptor to perform the stream transform.
						using (var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
						{
							using (var cryptoStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
							{
								if (useCompression)
								{
									// The CryptoStream is disposed by its own using, so the
									// Deflate stream leaves it open.
									using (var decompressionStream = new DeflateStream(cryptoStream, CompressionMode.Decompress, true))
									{
										using (var streamReader = new StreamReader(decompressionStream, Encoding.UTF8))
										{
											decryptedValue = streamReader.ReadToEnd();
										}
									}
								}
								else
								{
									// No encoding is given, so the reader detects one and falls
									// back to UTF-8. This matches the default StreamWriter used by
									// EncryptData.
									using (var streamReader = new StreamReader(cryptoStream))
									{
										decryptedValue = streamReader.ReadToEnd();
									}
								}
							}
						}
					}
				}
			}
			catch (Exception warn)
			{
				logger.Warn($"Failed to decrypt data. {uniqueId}\r\n", warn);
				decryptedValue = null;
			}

			logger.DebugFormat("DecryptData() method exit.");
			return (decryptedValue);
		}//end DecryptData()
		#endregion

		/// <summary>
		/// Create a 32-byte (or 256-bit) hash of the given string,
		/// with the specified <paramref name="uniqueId"/>.
		/// </summary>
		/// <param name="toHash">
		/// The string to encrypt, required.
		/// </param>
		/// <param name="uniqueId">
		/// Unique Identifier by which to encrypt the <paramref name="toHash"/>,
		/// cannot be <see cref="Guid.Empty"/>, required.
		/// </param>
		/// <returns>
		/// A series of 32 bytes constituting a hash of the <paramref name="toHash"/>.
		/// </returns>
		public byte[] Create256BitHash([NotNull] string toHash, Guid uniqueId)
		{
			s_Log.DebugFormat("Create256BitHash(string toHash, Guid uniqueId={0}) method entry.",
				uniqueId);

			Guard.IsNotNullOrWhiteSpace(toHash, nameof(toHash));
			Guard.AreNotEqual(uniqueId, Guid.Empty, nameof(uniqueId), "Unique ID cannot be Guid.Empty.");

			// Reuses key derivation with toHash in place of the salt string, so equal inputs
			// always give the same 32 bytes.
			return (Generate256BitEncryptionKey(uniqueId, toHash, ENCRYPTION_VERSION));
		}//end Create256BitHash()

		/// <summary>
		/// Generate a 256 bit encryption key from the specified <see cref="Guid"/> and salt string.
		/// </summary>
		/// <param name="uniqueId">
		/// The identifier from which to generate the encryption key.
		/// </param>
		/// <param name="salt">
		/// A salt to introduce to additional complexity in the hash.  Required.
		/// </param>
		/// <param name="version">
		/// The encryption version for which to generate the key; only version 1 is supported.
		/// </param>
		/// <returns>
		/// A 32-byte (or 256-bit) encryption key from the given data.
		/// </returns>
		private static byte[] Generate256BitEncryptionKey(Guid uniqueId, string salt, byte version)
		{
			Guard.AreEqual<int>(version, ENCRYPTION_VERSION, nameof(version));

			StringBuilder keyPasswordGenerator = new StringBuilder(512);
			// Repeats prefix, salt and suffix until at least 256 characters. For example, a
			// 10-character salt adds 18+10+8=36 per round: 7 rounds give 252, so 8 rounds give
			// 288. Changing these literals changes every key and stops existing data from
			// decrypting.
			while (keyPasswordGenerator.Length < 256)
			{
				keyPasswordGenerator.Append("BaseEncryptionDao_");
				keyPasswordGenerator.Append(salt);
				keyPasswordGenerator.Append("_KeyGen_");
			}
			// The Guid's 16 bytes act as the PBKDF2 salt. The iteration count and the 32-byte
			// output are also part of the key, so changing either breaks existing data.
			byte[] saltBytes = uniqueId.ToByteArray();
			using (var keyGen = new Rfc2898DeriveBytes(keyPasswordGenerator.ToString(), saltBytes, KEY_DERIVATION_ITERATIONS))
			{
				return keyGen.GetBytes(32);
			}
		}//end Generate256BitEncryptionKey()

		private static byte[] GenerateEncryptionVector()
		{
			var encryptionVector = new byte[ENCRYPTION_VECTOR_SIZE];
			// Uses a cryptographic random generator, so IVs are not predictable from earlier ones.
			using (var rngProvider = new RNGCryptoServiceProvider())
			{
				rngProvider.GetBytes(encryptionVector);
			}
			return encryptionVector;
		}//end GenerateEncryptionVector()

		private static readonly ILog s_Log = LogManager.GetLogger(typeof(EncryptionUtility));

	}//end Class
}//end Namespace
