/*
 * Hands out text writers and readers that encrypt or decrypt a file with AES as they go, and keeps
 * each one so Dispose can close any the caller left open. Every file uses the same key and IV, set
 * once per process in the static constructor, so any instance can read back a file that any other
 * instance wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NLog;


namespace ValbeLia.IxtadorCore.Repositories
{
	public class CryptoTextReaderWriterFactory : ITextReaderWriterFactory, IDisposable
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly AesCryptoServiceProvider cryptoAlgorithm;
		private List<CryptoStreamWriter> streamWriterList = new List<CryptoStreamWriter>();				// store a list of streamwriters/readers so we can close and release them w/o the client calling Dispose()
		private List<StreamReader> streamReaderList = new List<StreamReader>();

		private static readonly byte[] InitVectorBytes;
		private static readonly byte[] KeyBytes;

		/// <summary>
		/// The key is BitsInKey / 8 bytes drawn from the pass phrase and salt; the IV is the ASCII
		/// bytes of the InitVector field.
		/// </summary>
		static CryptoTextReaderWriterFactory()
		{
			InitVectorBytes = Encoding.ASCII.GetBytes(CryptoFields.InitVector);
			Rfc2898DeriveBytes keybits = new Rfc2898DeriveBytes(CryptoFields.PassPhrase, Encoding.ASCII.GetBytes(CryptoFields.SaltValue));
			KeyBytes = keybits.GetBytes(CryptoFields.BitsInKey / 8);
		}

		public CryptoTextReaderWriterFactory()
		{
			cryptoAlgorithm = new AesCryptoServiceProvider();
		}

		public TextWriter CreateTextWriter(string pathName, bool logCreation = false)
		{
			// A null or empty path gives null rather than a writer, so callers must check the
			// result.
			if (string.IsNullOrEmpty(pathName))
				return null;

			if (logCreation)
				Logger.Debug("CreateTextWriter - pathName = " + pathName);

			// FileMode.Create overwrites an existing file.
			FileStream fs = File.Open(pathName, FileMode.Create);
			ICryptoTransform encryptor = cryptoAlgorithm.CreateEncryptor(KeyBytes, InitVectorBytes);
			CryptoStream cryptoStream = new CryptoStream(fs, encryptor, CryptoStreamMode.Write);
			CryptoStreamWriter cryptoStreamWriter = new CryptoStreamWriter(cryptoStream);
			streamWriterList.Add(cryptoStreamWriter);
			return cryptoStreamWriter;
		}

		public TextReader CreateTextReader(string pathName, bool logCreation = false)
		{
			if (string.IsNullOrEmpty(pathName))
				return null;

			if (logCreation)
				Logger.Debug("CreateTextReader - pathName = " + pathName);

			// Others may read the file while it is open here, but may not write to it.
			FileStream fs = File.Open(pathName, FileMode.Open, FileAccess.Read, FileShare.Read);
			ICryptoTransform decryptor = cryptoAlgorithm.CreateDecryptor(KeyBytes, InitVectorBytes);
			CryptoStream cryptoStream = new CryptoStream(fs, decryptor, CryptoStreamMode.Read);
			StreamReader cryptoStreamReader = new StreamReader(cryptoStream);
			streamReaderList.Add(cryptoStreamReader);
			return cryptoStreamReader;
		}

		#region Dispose
		/// <summary>
		/// Closes the writers first, which writes their final blocks, then the readers, and empties
		/// both lists so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			foreach (CryptoStreamWriter w in streamWriterList)
			{
				w.Close();
				w.Dispose();
			}
			streamWriterList.Clear();

			foreach (StreamReader r in streamReaderList)
			{
				r.Close();
				r.Dispose();
			}
			streamReaderList.Clear();
		}

		// We can't close on the AESCryptoServiceProvdier even though it does implement IDisposable

		// We need to close the cryptostream as soon as the calling client logically 'closes' and flush the cryptofinal step
		private class CryptoStreamWriter : StreamWriter
		{
			private readonly CryptoStream cryptoStream;
			/// <summary>
			/// Makes Close run only once: the factory's Dispose closes every writer it handed out,
			/// including ones the caller already closed, and the crypto stream takes its final
			/// block only once.
			/// </summary>
			private bool closed;

			public CryptoStreamWriter(CryptoStream cryptoStream) : base(cryptoStream)
			{
				this.cryptoStream = cryptoStream;
			}

			public override void Close()
			{
				if (closed)
					return;
				closed = true;
				// Pushes characters still buffered in the writer into the crypto stream before the
				// final block is written.
				Flush();
				cryptoStream.FlushFinalBlock();                 // needed to write final block out so the last writes are not lost
				cryptoStream.Close();
				cryptoStream.Dispose();
				base.Close();
			}
		}
		#endregion
	}
}
