/*
 * Opens plain, unencrypted text files for writing and reading, and keeps every stream it hands out
 * so Dispose can close them.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace ValbeLia.IxtadorCore.Repositories
{
	public class PlainTextReaderWriterFactory : ITextReaderWriterFactory, IDisposable
	{
		private List<StreamWriter> streamWriterList = new List<StreamWriter>();				// store a list of streamwriters/readers so we can close and release them w/o the client calling Dispose()
		private List<StreamReader> streamReaderList = new List<StreamReader>();

		public TextWriter CreateTextWriter(string pathName, bool logCreation = false)
		{
			// Passing false overwrites any existing file instead of appending to it.
			StreamWriter textWriter = new StreamWriter(pathName, false);
			streamWriterList.Add(textWriter);
			return textWriter;
		}

		public TextReader CreateTextReader(string pathName, bool logCreation = false)
		{
			FileStream fs = new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.Read);             // locked for sharing reading
			StreamReader reader = new StreamReader(fs);
			streamReaderList.Add(reader);
			return reader;
		}

		/// <summary>
		/// Same as Dispose.
		/// </summary>
		public void Close()
		{
			Dispose();
		}

		#region Dispose
		/// <summary>
		/// Closes every writer, then every reader, and empties both lists, so calling it again does
		/// nothing.
		/// </summary>
		public void Dispose()
		{
			foreach (StreamWriter w in streamWriterList)
			{
				w?.Close();
				w?.Dispose();
			}
			
			streamWriterList?.Clear();

			foreach (StreamReader r in streamReaderList)
			{
				r?.Close();
				r?.Dispose();
			}
			
			streamReaderList?.Clear();
		}
		#endregion
	}
}
