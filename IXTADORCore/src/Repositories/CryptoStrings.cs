/*
 * Turns a string into Base64 text and back with AES, using a key derived from the shared pass
 * phrase and salt. Encrypt lays out a 4-byte IV length, then the IV, then the cipher bytes, and
 * Decrypt reads that same layout, so the two must change together.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValbeLia.IxtadorCore.Repositories
{
	public class CryptoStrings
	{
		public static string Encrypt(string plainText)
		{
			if (string.IsNullOrEmpty(plainText))
				throw new ArgumentNullException(nameof(plainText));

			string result = null;
			AesCryptoServiceProvider aesCryptoServicePovider = null;

			try
			{
				// A fresh derivation object on each call yields the same first bytes, which is why
				// Encrypt and Decrypt arrive at one key; a reused object would hand out later
				// bytes instead.
				Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(CryptoFields.PassPhrase, Encoding.ASCII.GetBytes(CryptoFields.SaltValue));
				aesCryptoServicePovider = new AesCryptoServiceProvider();

				// KeySize is in bits, so 256 gives a 32-byte key; the IV is the one the provider
				// generated, which differs from call to call.
				aesCryptoServicePovider.Key = deriveBytes.GetBytes(aesCryptoServicePovider.KeySize / 8);

				ICryptoTransform encryptor = aesCryptoServicePovider.CreateEncryptor(aesCryptoServicePovider.Key, aesCryptoServicePovider.IV);
				using (MemoryStream memStream = new MemoryStream())
				{
					// Example: "abc" encodes to 3 bytes and is padded to one 16-byte block; with
					// the 4-byte length and the 16-byte IV that makes 36 bytes, or 48 Base64
					// characters.
					memStream.Write(BitConverter.GetBytes(aesCryptoServicePovider.IV.Length), 0, 4);
					memStream.Write(aesCryptoServicePovider.IV, 0, aesCryptoServicePovider.IV.Length);
					using (CryptoStream cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
						{
							streamWriter.Write(plainText);
						}
					}

					// Taken only after the writers close, since closing the crypto stream is what
					// writes the last padded block.
					result = Convert.ToBase64String(memStream.ToArray());
				}
			}
			finally
			{
				// Releases the provider on success and on failure alike.
				aesCryptoServicePovider?.Clear();
			}

			return result;
		}

		public static string Decrypt(string cipherText)
		{
			if (string.IsNullOrEmpty(cipherText))
				throw new ArgumentNullException(nameof(cipherText));

			AesCryptoServiceProvider aesCryptoServiceProvider = null;
			string result = null;

			try
			{
				Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(CryptoFields.PassPhrase, Encoding.ASCII.GetBytes(CryptoFields.SaltValue));

				using (MemoryStream cipherStream = new MemoryStream(Convert.FromBase64String(cipherText)))
				{
					aesCryptoServiceProvider = new AesCryptoServiceProvider();
					aesCryptoServiceProvider.Key = deriveBytes.GetBytes(aesCryptoServiceProvider.KeySize / 8);
					// The IV comes from the text's own prefix, which leaves the stream at the
					// first cipher byte for the reader.
					aesCryptoServiceProvider.IV = ReadByteArray(cipherStream);

					ICryptoTransform decryptor = aesCryptoServiceProvider.CreateDecryptor(aesCryptoServiceProvider.Key, aesCryptoServiceProvider.IV);
					using (CryptoStream cryptoStream = new CryptoStream(cipherStream, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader streamReader = new StreamReader(cryptoStream))
						{
							result = streamReader.ReadToEnd();
						}
					}
				}
			}
			finally
			{
				aesCryptoServiceProvider?.Clear();
			}

			return result;
		}

		/// <summary>
		/// Throws when the data is shorter than the 4-byte length, or shorter than the IV length
		/// that prefix announces.
		/// </summary>
		private static byte[] ReadByteArray(Stream s)
		{
			byte[] rawLength = new byte[4];
			if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
			{
				throw new SystemException("Stream did not contain properly formatted byte array");
			}

			byte[] buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
			if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
			{
				throw new SystemException("Did not read byte array properly");
			}

			return buffer;
		}
	}
}
