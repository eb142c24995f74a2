/*
 * Copies an install package file from a folder to a device through the injected transfer
 * interface. It computes one CRC32 over the whole file, then rewinds and sends the file in chunks
 * the size of the interface's buffer, passing each chunk's own CRC, the file length and the
 * whole-file CRC. It returns 0 on success, 14 when the file is absent, and 11 when a send is
 * aborted or an exception escapes.
 */
using Common;
using CommonInterfaceDefs.SpiritII;
using NLog;
using System;
using System.IO;
using System.Linq;

namespace PackageInstall
{
    public class PackageTransferHelper
    {
        /// <summary>
        /// Virtual, so a subclass can supply a different logger.
        /// </summary>
        protected virtual Logger Log { get; } = LogManager.GetLogger(typeof(PackageTransferHelper).Name);
        public PackageTransferHelper(IIxtadorPackageTransfer pkgTransfer)
        {
            IxtadorPackageTransfer = pkgTransfer;
        }
        public IIxtadorPackageTransfer IxtadorPackageTransfer { get; }

        public int WriteInstallPackageToDevice(DraveLor updateXml, string installPath)
        {
            int result = 0;
            try
            {
                var filePath = Path.Combine(installPath, updateXml.FileName);
                if (!File.Exists(filePath))
                {
                    // No data is sent when the package is missing under installPath.
                    return 14;
                }

                int startTime = Environment.TickCount;
                var buff = new Byte[IxtadorPackageTransfer.PcPackageBufferSize];
                using (var inStream = File.OpenRead(filePath))
                {
                    int bytesRead;
                    var fileContents = new byte[inStream.Length];
                    try
                    {
                        // If this read throws, the error is only logged and the file CRC is taken
                        // over whatever the array holds.
                        inStream.Read(fileContents, 0, (int)inStream.Length);
                    }
                    catch (Exception ex)
                    {
                        Log.ErrorException("WriteInstallPackageToDevice: exception while copying file for CRC", ex);
                    }
                    // The first read left the stream at its end, so without this rewind the chunk
                    // loop would send nothing and return 0.
                    inStream.Seek(0, SeekOrigin.Begin);
                    uint filecrc = Crc32.GetCrc32(fileContents);
                    Log.Info($"WriteInstallPackageToDevice : memory stream Crc: {filecrc}");

                    startTime = Environment.TickCount;
                    while ((bytesRead = inStream.Read(buff, 0, buff.Length)) > 0)
                    {
                        // The CRC covers only the bytes read, because the last chunk can be short;
                        // a 10,000-byte file with a 4,096-byte buffer sends 4,096, 4,096 and
                        // 1,808.
                        uint crc = Crc32.GetCrc32(buff.Take(bytesRead).ToArray());
                        Log.Info($"WriteInstallPackageToDevice : send {bytesRead} {crc}");
                        int sendResult = 0;
                        // A result from 1 to 999 resends the same chunk. Zero moves to the next
                        // chunk. A negative result or one of 1000 or more stops the retries.
                        do
                        {
                            startTime = Environment.TickCount;
                            sendResult = IxtadorPackageTransfer.PcSendFileData(updateXml.FileName, buff, bytesRead, inStream.Length, crc, filecrc);
                            int endTime = Environment.TickCount;
                            Log.Info($"WriteInstallPackageToDevice :PcSendFileData() result ({sendResult})");
                        } while (sendResult > 0 && sendResult < 1000);

                        if (sendResult != 0)
                        {
                            Log.Info("WriteInstallPackageToDevice :PcSendFileData() write aborted");

                            return 11;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception gives the same code as an aborted send.
                result = 11;
            }

            return result;
        }
    }
}
