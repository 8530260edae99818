/*
 * Encrypts and decrypts text, optionally compressing it, and makes a 256-bit hash, each call keyed
 * by a unique id.
 */
using System;

namespace BrateRel.Shared.Core.Cryptography
{
	public interface IEncryptionUtility
	{
		string EncryptData(string toEncrypt, Guid uniqueId, string salt);
		string EncryptDataWithCompression(string toEncrypt, Guid uniqueId, string salt);
		string DecryptData(string toDecrypt, Guid uniqueId, string salt);
		byte[] Create256BitHash(string toHash, Guid uniqueId);
	}
}
