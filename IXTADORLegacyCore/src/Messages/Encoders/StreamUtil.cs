using System;
using System.IO;
using ValbeLia.IxtadorCore.Framework;
using NLog;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

public static class StreamUtil
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Any count of characters other than exactly the requested number is logged at debug level and
    /// thrown as a FrameworkException.
    /// </summary>
    public static string ReadCharacters(this TextReader textReader, int numberOfCharacters)
    {
        if (textReader == null)
            throw new Exception();

        var buffer = new char[numberOfCharacters];
        // ReadBlock keeps reading until the requested count is reached or the reader ends; a
        // shorter result is treated as failure.
        var numberOfCharactersRead = textReader.ReadBlock(buffer,0,buffer.Length);

        if (numberOfCharactersRead != buffer.Length)
        {
            var message = string.Format("Text reader failed to read the expected {0} characters, it only read {1} characters.", numberOfCharacters, numberOfCharactersRead);
            Logger.Debug(message);
            throw new FrameworkException(message);
        }
        return new string(buffer);
    }


}
