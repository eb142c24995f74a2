using System.IO;

namespace EvnoVik.Utilities
{
    /// <summary>
    /// Whole-file reads and writes used by XmlHelper.
    /// </summary>
    public static class StreamTools
    {
        public static byte[] ReadFile(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }

        public static void WriteFile(string fileName, byte[] data)
        {
            File.WriteAllBytes(fileName, data);
        }
    }
}
