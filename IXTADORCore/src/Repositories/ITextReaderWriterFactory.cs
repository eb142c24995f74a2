/*
 * Creates text readers and writers for a path, with optional logging when one is created.
 */
using System.IO;

namespace ValbeLia.IxtadorCore.Repositories
{
    public interface ITextReaderWriterFactory
    {
        /// <summary>
        /// logCreation defaults to false, so creation is not logged unless the caller asks for it.
        /// </summary>
        TextWriter CreateTextWriter(string pathName, bool logCreation = false);
        TextReader CreateTextReader(string pathName, bool logCreation = false);
    }
}
