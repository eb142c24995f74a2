/*
 * Drives a serial-connected screening instrument through a byte-echo protocol: every command is a
 * zero byte followed by a code byte, and each written byte must be echoed back before the next one
 * is sent. Each public request checks CanExecute, stores the port, performs the escape-sequence
 * handshake, reads the firmware version and usually checks the brand word before doing its work.
 * Test sectors and patient-name sectors are read as three-byte little-endian words and turned into
 * test messages or identifier arrays; names are uploaded as a zero-filled sector image. Outcomes
 * go out through RequestEnded. Steps that erase or finish a transfer can pause on
 * RequestUserConfirmation, with the port left open until the continue or cancel action calls
 * AbortTest.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorOAEScreener.Model;
using NLog;

namespace ValbeLia.Instruments.OAE.Corti
{
    /// <summary>
    /// Holds one port at a time: each public request replaces serialPort, and every private helper
    /// without a port parameter works on that field, so a request must assign it before any helper
    /// runs.
    /// </summary>
    public class CortiCommunicator
    {
        /// <summary>
        /// InitializePort applies these settings. ReadTimeout also bounds the polling in
        /// ReadNextByte and the byte count in ConnectToDevice.
        /// </summary>
        private const int BaudRate = 115200;
        private const int ReadTimeout = 10000;
        private const int WriteTimeOut = 500;
        private SerialPort serialPort;
        /// <summary>
        /// Set by both NotifyUserConfirmationRequest overloads and cleared only at the end of
        /// AbortTest. While it is set, CanExecute rejects new requests without reporting anything.
        /// </summary>
        private bool isWaitingForConfirmation;

        /// <summary>
        /// ConnectToDevice waits for EscResponseByte, then for VResponseByte, and answers with
        /// PcResponseByte.
        /// </summary>
        private const byte VResponseByte = 0x76;
        private const byte EscResponseByte = 0x1B;
        private const byte PcResponseByte = 0xF2;
        /// <summary>
        /// Compared with the value GetBrandId builds from two device words. The device must report
        /// exactly this value, or the request ends with DeviceNotSupported.
        /// </summary>
        private const uint IxtadorBrandId = 0x8F181DA9;
        /// <summary>
        /// Filled by GetCortiTestMessageFromTestType while sectors are parsed, and emptied at the
        /// start of each TransferResults.
        /// </summary>
        private readonly List<IOAEScreenerTest> tests = new List<IOAEScreenerTest>();
        /// <summary>
        /// Compared with dspFirmwareVersion, a plain integer that is logged with a dot before its
        /// last two digits, so 10200 is logged as "102.00".
        /// </summary>
        private const int MinimumFirmwareVersionWithBrandSupport = 10200;
        private const int MinimumFirmwareVersionWith500TestSupport = 11300;
        /// <summary>
        /// Filled by RetrievePatientNames and indexed by each test's NamePointer. They stay null
        /// when the clock memory reports no names, and the tests then get empty identifiers.
        /// </summary>
        private string[] identifier1Array;
        private string[] identifier2Array;
        /// <summary>
        /// Base address chosen by DetermineTestStartSector. Test slot n is read at this base plus n
        /// times 512.
        /// </summary>
        private uint testStartSector;
        private uint dspFirmwareVersion;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raised when the handshake sees the escape byte, when a transfer continues on a port that
        /// is still open, and by AbortTest when asked.
        /// </summary>
        public event Action IoActivityEvent;

        public event UserConfirmationRequestEventHandler RequestUserConfirmation;

        public event RequestEndedEventHandler RequestEnded;

        /// <summary>
        /// Arguments are the DSP firmware version word, the hardware platform byte and the firmware
        /// platform word, in that order.
        /// </summary>
        public event Action<uint, uint, uint> DeviceVersionInfoReceived;

        #region Public Properties

        /// <summary>
        /// Consulted by ClearDevice and TransferPatients only. A confirmation is requested when
        /// this is true, the device holds tests and a handler is attached. TransferResults always
        /// asks for confirmation.
        /// </summary>
        public bool RequireConfirmationBeforeEraseTests { get; set; }

        /// <summary>
        /// Set after a transfer from the first parsed test's instrument serial number, or null when
        /// no test was parsed.
        /// </summary>
        public ShortText SerialNumber { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Unlike the other requests, this one does not check the brand. It sends command 9 for the
        /// DSP version and command 34 for one byte plus one word. The finally block closes the port
        /// on every path; a second AbortTest on a port that is already closed only clears the
        /// waiting flag.
        /// </summary>
        public void DetermineFirmwareVersions(SerialPort port)
        {
            if (!CanExecute(RequestType.DetermineFirmwareVersions, port))
                return;
            serialPort = port;
            try
            {
                ConnectToDevice();
                dspFirmwareVersion = RetrieveDspVersion();
                Thread.Sleep(100);
                SendByteWithEcho(serialPort, 0);
                SendByteWithEcho(serialPort, 34);
                var hwplatformVersion = ReadNextByte(serialPort);
                var firmwarePlatformVersion = GetWord(serialPort);
                DeviceVersionInfoReceived?.Invoke(dspFirmwareVersion, hwplatformVersion, firmwarePlatformVersion);
                NotifyRequestEnded(RequestType.DetermineFirmwareVersions);
            }
            catch (TimeoutException e)
            {
                AbortTest(false);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.DetermineFirmwareVersions, ErrorCode.DeviceConnectionTimedOut, e));
            }
            catch (Exception e)
            {
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.DetermineFirmwareVersions, e));
            }
            finally
            {
                AbortTest(false);
            }
        }

        /// <summary>
        /// Reads names, when the clock memory says they are present, and every stored test, then
        /// asks for confirmation with the parsed list. Continue runs ContinueTransferResults;
        /// cancel runs AbortTest(true) and raises no RequestEnded. The port stays open while the
        /// confirmation is pending, so no RequestEnded fires on the success path until one of those
        /// actions runs.
        /// </summary>
        public void TransferResults(SerialPort port)
        {
            if (!CanExecute(RequestType.TransferTests, port))
                return;

            serialPort = port;
            tests.Clear();
            try
            {
                ConnectToDevice();
                dspFirmwareVersion = RetrieveDspFirmwareVersion();

                if (!ValidateBrand(RequestType.TransferTests))
                    return;

                // Must run before the clock memory is read, because it sends its own command and
                // may consume one extra reply byte.
                testStartSector = DetermineTestStartSector();
                var dspClockMemory = GetDspClockMemory();
                Thread.Sleep(100);

                Logger.Info($"Corti clock memory reported test count: {dspClockMemory.TestCount}");

                if (dspClockMemory.TestCount > 0)
                {
                    if (dspClockMemory.NamesPresent)
                    {
                        RetrievePatientNames();
                    }

                    // The last slot index of the circular test area, used when save-all mode
                    // wraps: 512 slots with 500-test firmware, otherwise 384.
                    var lastSector =
                        (uint)(FirmwareSupports500Tests(dspFirmwareVersion) ? 511 : 383);
                    RetrieveTestResults(dspClockMemory, lastSector);

                    SerialNumber = tests.Any()
                        ? ShortText.Convert(tests.First()
                            .InstrumentSerialNo) // all tests have the same serial number
                        : null;
                    // ToList hands the handler a separate list, so clearing tests on a later
                    // transfer does not change what the handler received.
                    NotifyUserConfirmationRequest(RequestType.TransferTests, ContinueTransferResults, tests.ToList());
                }
                else
                {
                    // With no tests, the confirmation still fires with the empty list, and its
                    // continue action only ends the session.
                    NotifyUserConfirmationRequest(
                        RequestType.TransferTests,
                        () =>
                        {
                            AbortTest(true);
                        }, tests);
                }
            }
            catch (TimeoutException e)
            {
                AbortTest(false);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.TransferTests, ErrorCode.DeviceConnectionTimedOut, e));
            }
            catch (RecordNotSupportedException e)
            {
                AbortTest(false);
                NotifyRequestEnded(
                    new RequestEndedEventArgs(RequestType.TransferTests, ErrorCode.RecordVersionNotSupported, e));
            }
            catch (Exception e)
            {
                AbortTest(false);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.TransferTests, e));
            }
        }

        /// <summary>
        /// Reads the clock memory only to learn the test count shown in the confirmation. Without a
        /// confirmation, command 0x27 is sent at once and the request ends.
        /// </summary>
        public void ClearDevice(SerialPort port)
        {
            if (!CanExecute(RequestType.ClearDevice, port))
                return;

            serialPort = port;
            try
            {
                ConnectToDevice();
                dspFirmwareVersion = RetrieveDspFirmwareVersion();

                if (!ValidateBrand(RequestType.ClearDevice))
                    return;

                var dspClockMemory = GetDspClockMemory();

                if (dspClockMemory.TestCount > 0
                    && RequireConfirmationBeforeEraseTests
                    && RequestUserConfirmation != null)
                {
                    NotifyUserConfirmationRequest(RequestType.ClearDevice, ContinueClearDevice,
                        dspClockMemory.TestCount);
                }
                else
                {
                    ClearTest();
                    AbortTest(false);
                    NotifyRequestEnded(new RequestEndedEventArgs(RequestType.ClearDevice));
                }
            }
            catch (TimeoutException e)
            {
                AbortTest(false);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.ClearDevice, ErrorCode.DeviceConnectionTimedOut, e));
            }
            catch (Exception e)
            {
                AbortTest(false);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.ClearDevice, e));
            }
        }

        /// <summary>
        /// The confirmation uses the same test-count condition as ClearDevice because
        /// SendPatientNames sends the same 0x27 command before uploading.
        /// </summary>
        public void TransferPatients(List<IDisplayName> patientList, SerialPort port)
        {
            if (!CanExecute(RequestType.TransferPatients, port))
                return;

            serialPort = port;
            try
            {
                ConnectToDevice();
                dspFirmwareVersion = RetrieveDspFirmwareVersion();
                if (!ValidateBrand(RequestType.TransferPatients))
                    return;

                var dspClockMemory = GetDspClockMemory();
                Thread.Sleep(100);

                if (ShouldShowNotifyUserConfirmationRequest(dspClockMemory))
                {
                    NotifyUserConfirmationRequest(RequestType.TransferPatients,
                        () => { ContinueUploadPatients(patientList); }, dspClockMemory.TestCount);
                }
                else
                {
                    SendPatientNames(patientList);
                    AbortTest(false);
                    NotifyRequestEnded(new RequestEndedEventArgs(RequestType.TransferPatients));
                }
            }
            catch (TimeoutException e)
            {
                AbortTest(false);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.TransferPatients, ErrorCode.DeviceConnectionTimedOut, e));
            }
            catch (Exception e)
            {
                AbortTest(false);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.TransferPatients, e));
            }
        }

        /// <summary>
        /// Returns false while a confirmation is pending, without raising RequestEnded. A null port
        /// raises DeviceNotPluggedIn.
        /// </summary>
        public bool CanExecute(RequestType request, SerialPort port)
        {
            var canExecute = port != null
                             && !isWaitingForConfirmation;
            if (port == null)
            {
                NotifyRequestEnded(new RequestEndedEventArgs(request, ErrorCode.DeviceNotPluggedIn));
            }

            return canExecute;
        }

        /// <summary>
        /// Closes an open port without sending the end command that AbortTest sends.
        /// </summary>
        public void Dispose()
        {
            if (null != serialPort && serialPort.IsOpen)
            {
                serialPort.Close();
            }
        }

        #endregion

        #region Private Methods

        private void RaiseIoActivityEvent()
        {
            IoActivityEvent?.Invoke();
        }

        /// <summary>
        /// Raises DeviceNotSupported and closes the port itself. Callers just return on false, and
        /// no exception reaches their catch blocks.
        /// </summary>
        private bool ValidateBrand(RequestType request)
        {
            if (IsValidBrandId())
            {
                return true;
            }

            NotifyRequestEnded(new RequestEndedEventArgs(request, ErrorCode.DeviceNotSupported));
            AbortTest(false);
            return false;
        }


        /// <summary>
        /// Firmware below 10200 is rejected without sending the brand command at all.
        /// </summary>
        private bool IsValidBrandId()
        {
            if (dspFirmwareVersion < MinimumFirmwareVersionWithBrandSupport)
            {
                return false;
            }

            var brandId = GetBrandId();

            return brandId == IxtadorBrandId;
        }

        private bool FirmwareSupports500Tests(uint firmwareVersion)
        {
            return firmwareVersion >= MinimumFirmwareVersionWith500TestSupport;
        }

        /// <summary>
        /// Example: a version word of 11300 is logged as "113.00".
        /// </summary>
        private uint RetrieveDspFirmwareVersion()
        {
            var currentVersion = RetrieveDspVersion();
            Thread.Sleep(100);
            var formattedString = currentVersion.ToString().Insert(currentVersion.ToString().Length - 2, ".");
            Logger.Info("Corti Firmware Version " + formattedString);
            return currentVersion;
        }

        /// <summary>
        /// Command 0x32 is sent whatever the firmware version. The 0x90000 base is used only when
        /// the device answers it and the version is at least 11300; otherwise the base is 0xa0000.
        /// </summary>
        private uint DetermineTestStartSector()
        {
            var supports500Tests = EnableResultReadTo500Tests();
            var firmwareSupports500Tests = dspFirmwareVersion >= MinimumFirmwareVersionWith500TestSupport;
            if (supports500Tests && firmwareSupports500Tests)
            {
                return TestStartSector12Frequency500Tests;
            }

            return TestStartSector12Frequency;
        }

        /// <summary>
        /// The flag is set before the handler check, so with no handler attached it stays set and
        /// the port stays open until AbortTest runs. Cancel ends the session through
        /// AbortTest(true) without raising RequestEnded.
        /// </summary>
        private void NotifyUserConfirmationRequest(RequestType request, Action continueAction, int count)
        {
            isWaitingForConfirmation = true;
            UserConfirmationRequestEventHandler handler = RequestUserConfirmation;
            if (handler == null)
            {
                return;
            }

            var args = new ClearDeviceConfirmationRequestEventArgs
            {
                Request = request,
                TestCount = count,
                ContinueAction = continueAction,
                CancelAction = () => { AbortTest(true); }
            };
            handler(this, args);
        }

        private bool ShouldShowNotifyUserConfirmationRequest(DspClockMemoryMessage dspMemoryWords)
        {
            return RequireConfirmationBeforeEraseTests && dspMemoryWords.TestCount > 0 &&
                   RequestUserConfirmation != null;
        }

        /// <summary>
        /// Same flow as the count overload, but the arguments carry the parsed tests instead of a
        /// count.
        /// </summary>
        private void NotifyUserConfirmationRequest(RequestType request, Action continueAction,
            List<IOAEScreenerTest> transferredTests)
        {
            isWaitingForConfirmation = true;
            UserConfirmationRequestEventHandler handler = RequestUserConfirmation;
            if (handler == null)
            {
                return;
            }

            var args = new TransferTestsConfirmationEventArgs
            {
                Request = request,
                TransferredTests = transferredTests,
                ContinueAction = continueAction,
                CancelAction = () => { AbortTest(true); }
            };
            handler(this, args);
        }

        private void NotifyRequestEnded(RequestType request)
        {
            NotifyRequestEnded(new RequestEndedEventArgs(request));
        }

        private void NotifyRequestEnded(RequestEndedEventArgs args)
        {
            RequestEnded?.Invoke(this, args);
        }

        /// <summary>
        /// Runs after confirmation on the port that ClearDevice left open. Timeouts are reported as
        /// a general error here, and finally closes the port and clears the waiting flag.
        /// </summary>
        private void ContinueClearDevice()
        {
            try
            {
                ClearTest();
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.ClearDevice));
            }
            catch (Exception e)
            {
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.ClearDevice, e));
            }
            finally
            {
                AbortTest(false);
            }
        }

        private void ContinueUploadPatients(IReadOnlyCollection<IDisplayName> patientList)
        {
            try
            {
                SendPatientNames(patientList);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.TransferPatients));
            }
            catch (Exception e)
            {
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.TransferPatients, e));
            }
            finally
            {
                AbortTest(false);
            }
        }

        /// <summary>
        /// Uses a ceiling division with two names per sector: 5 names give 2 full sectors plus 1,
        /// so 3. Command 0x27 is sent before the sector upload begins.
        /// </summary>
        private void SendPatientNames(IReadOnlyCollection<IDisplayName> patientList)
        {
            var sectorImage = CreateSectorImage(patientList);
            var numberOfSectorsToSend = patientList.Count / NameTotalRecordsPerSector;

            if (patientList.Count % NameTotalRecordsPerSector != 0)
                numberOfSectorsToSend++;

            ClearTest();
            SendPatientNames(sectorImage, numberOfSectorsToSend);
        }

        /// <summary>
        /// Command 9 answers with one three-byte word.
        /// </summary>
        private uint RetrieveDspVersion()
        {
            SendByteWithEcho(serialPort, 0);
            SendByteWithEcho(serialPort, 9);
            return GetWord();
        }

        /// <summary>
        /// Command 0x0f takes a three-byte address, each byte echoed, and returns 258 raw bytes
        /// that ConvertToWords packs into sectorBuffer.
        /// </summary>
        private void GetDspSector(uint startSector, uint[] sectorBuffer)
        {
            var sectorRawData = new byte[NameBytesReadFromSector];

            for (var i = 0; i < NameBytesReadFromSector; ++i)
                sectorRawData[i] = 0;

            SendByteWithEcho(0);
            SendByteWithEcho(0x0f);
            SendWordWithEcho(startSector);

            for (var i = 0; i < NameBytesReadFromSector; ++i)
                sectorRawData[i] = ReadNextByte(serialPort);

            ConvertToWords(sectorRawData, sectorBuffer);
        }

        /// <summary>
        /// Requires serialPort to be assigned. On an open port it may raise IoActivityEvent, sends
        /// end command 0x15, ignores any failure while doing so, closes the port and then blocks
        /// for one second. The waiting flag is cleared whether or not the port was open.
        /// </summary>
        private void AbortTest(bool raiseActivityEvent = false)
        {
            if (serialPort.IsOpen)
            {
                try
                {
                    if (raiseActivityEvent)
                    {
                        RaiseIoActivityEvent();
                    }

                    SendByteWithEcho(0);
                    SendByteWithEcho(0x15);
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch
                {
                }
                finally
                {
                    if (serialPort.IsOpen)
                    {
                        serialPort.Close();
                        Thread.Sleep(1000);
                    }
                }
            }

            isWaitingForConfirmation = false;
        }

        /// <summary>
        /// If the port was closed while the confirmation was pending, it is reopened and the full
        /// handshake is repeated before command 29 is sent.
        /// </summary>
        private void ContinueTransferResults()
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    RaiseIoActivityEvent();
                }
                else
                {
                    InitializePort();
                    ConnectToDevice();
                }

                SendByteWithEcho(serialPort, 0);
                SendByteWithEcho(serialPort, 29);
                // These two words are written raw, three bytes each, with no echo read back after
                // command 29.
                SendWord(11);
                SendWord(1);
                AbortTest(false);
                NotifyRequestEnded(RequestType.TransferTests);
            }
            catch (TimeoutException e)
            {
                AbortTest(false);
                // Failures in this step are reported as SetDate, not as TransferTests.
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.SetDate, ErrorCode.DeviceConnectionTimedOut, e));
            }
            catch (Exception e)
            {
                AbortTest(false);
                NotifyRequestEnded(new RequestEndedEventArgs(RequestType.SetDate, e));
            }
        }

        /// <summary>
        /// Command 32 returns six words. They go into a 64-word array whose other entries stay
        /// zero, and DspClockMemoryMessage interprets them together with the 500-test flag.
        /// </summary>
        private DspClockMemoryMessage GetDspClockMemory()
        {
            var dspMemoryWords = new uint[64];

            if (!SendByteWithEcho(0) || !SendByteWithEcho(32))
            {
                throw new Exception("Communication to device failed at Echo test");
            }

            for (var i = 0; i < 6; ++i)
                dspMemoryWords[i] = GetWord();

            return new DspClockMemoryMessage(dspMemoryWords, FirmwareSupports500Tests(dspFirmwareVersion));
        }

        /// <summary>
        /// Upload exchange: command 0x26, then a count byte that must be answered with 0, then each
        /// 252-byte sector followed by a read of its echo, then a final byte of 0x0F for success or
        /// 0 for failure. The count is raised by one below 25, and the loop uses the raised count.
        /// For example, 3 sectors of names send a count of 4, and a fourth, zero-filled sector from
        /// the image follows them.
        /// </summary>
        private void SendPatientNames(byte[,] bytesToSend, int numberOfSectorsToSend)
        {
            if (false == serialPort.IsOpen)
            {
                return;
            }

            SendByteWithEcho(0);
            SendByteWithEcho(0x26);

            Thread.Sleep(10);

            var buffer = new byte[1];
            if (numberOfSectorsToSend < NameTotalSectors)
                ++numberOfSectorsToSend;

            buffer[0] = Convert.ToByte(numberOfSectorsToSend);
            serialPort.Write(buffer, 0, 1);

            Thread.Sleep(30);

            var readback = ReadNextByte(serialPort);

            if (0 != readback)
            {
                throw new Exception("Invalid hand shake after sending sector count. expecting read back byte to be 0," +
                                    " received " + readback);
            }

            byte[] bytes_sent = new byte[NameBytesToSendPerSector];
            byte[] bytes_read = new byte[NameBytesToSendPerSector];
            bool readbackFailure = false;

            int i;
            for (i = 0; i < numberOfSectorsToSend; ++i)
            {
                if (readbackFailure)
                    break;

                for (var k = 0; k < NameBytesToSendPerSector; ++k)
                    bytes_sent[k] = bytesToSend[i, k];

                if (false == serialPort.IsOpen)
                {
                    return;
                }

                serialPort.Write(bytes_sent, 0, NameBytesToSendPerSector);

                Thread.Sleep(200);

                // Gives the driver a second 200 ms when bytes are still queued for writing, before
                // the echo is read.
                if (serialPort.BytesToWrite > 0)
                    Thread.Sleep(200);

                // Flush the input read-buffer
                serialPort.Read(bytes_read, 0, NameBytesToSendPerSector);

                // Any mismatch sets readbackFailure, which stops the loop before the next sector
                // is sent.
                for (var j = 0; j < NameBytesToSendPerSector; ++j)
                    if (bytes_sent[j] != bytes_read[j])
                        readbackFailure = true;
            }

            Thread.Sleep(100);

            // Tell DSP to finish the process.  15 indicates a good readback,
            // 0 is failure
            readback = Convert.ToByte(readbackFailure
                ? 0
                : 0xf);
            buffer[0] = readback;
            serialPort.Write(buffer, 0, 1);
            if (readbackFailure)
            {
                throw new Exception("Patient sector read back failed after sending the sector " + i);
            }
        }

        /// <summary>
        /// Shared by ClearDevice, ContinueClearDevice and the name upload.
        /// </summary>
        private void ClearTest()
        {
            SendByteWithEcho(0);
            SendByteWithEcho(0x27);
        }

        /// <summary>
        /// Command 0x2d with an echoed three-byte address returns one 510-byte test sector.
        /// </summary>
        private void GetDspSector45(uint startSector, uint[] sectorBuffer)
        {
            var sectorRawData = new byte[TestSectorLength];

            for (var i = 0; i < TestSectorLength; ++i)
                sectorRawData[i] = 0;

            SendByteWithEcho(0);
            SendByteWithEcho(0x2d);
            SendWordWithEcho(startSector);

            for (var i = 0; i < TestSectorLength; ++i)
                sectorRawData[i] = ReadNextByte(serialPort);

            ConvertToWords(sectorRawData, sectorBuffer);
        }

        /// <summary>
        /// After the echoed command, polls in 10 ms steps. The loop gives up when the counter
        /// passes 10, which is about 110 ms, and returns false. When a reply byte does arrive, it
        /// is consumed and its value is ignored.
        /// </summary>
        private bool EnableResultReadTo500Tests()
        {
            SendByteWithEcho(0);
            SendByteWithEcho(0x32);

            // Time-out after about a tenth of a second.
            var timeElapsed = 0;
            while (serialPort.BytesToRead < 1)
            {
                Thread.Sleep(10);
                timeElapsed++;
                if (timeElapsed > 10)
                {
                    // Corti firmware revision is too low to support 500 test transfer
                    return false;
                }
            }

            serialPort.ReadByte();
            return true;
        }

        /// <summary>
        /// Command 53 returns three words, and the third is read only to drain it. Only the low 8
        /// bits of the second word survive the 24-bit shift: lo 0x181DA9 with hi 0x8F gives
        /// 0x8F181DA9.
        /// </summary>
        private uint GetBrandId()
        {
            if (!SendByteWithEcho(0) || !SendByteWithEcho(53))
            {
                throw new Exception("Communication to device failed at Echo test");
            }

            var brandlo = GetWord();
            var brandhi = GetWord();
            var brand = brandlo + (brandhi << 24);
            GetWord();

            Thread.Sleep(100);

            return brand;
        }

        /// <summary>
        /// Example: with base 0x90000, slot 2 is read at 0x90000 + 1024 = 0x90400.
        /// </summary>
        private void ParseRetrievedTestSector(uint sector, uint[] sectorBuffer)
        {
            GetDspSector45(testStartSector + sector * 512, sectorBuffer);
            ParseSector12Freq(sectorBuffer);
        }

        /// <summary>
        /// Packs each byte triple, low byte first, into one word, for example 01 02 03 into
        /// 0x030201. A triple is used only while its last index stays below the array's upper
        /// bound, so a 510-byte test sector yields 169 words, which covers every index up to 157
        /// that ParseSector12Freq reads.
        /// </summary>
        private static void ConvertToWords(byte[] theBytes, IList<uint> theWords)
        {
            var upperLimit = theBytes.GetUpperBound(0);
            for (int saveLoc = 0, index = 0; index < upperLimit; index = index + 3)
            {
                if (index + 1 < upperLimit && index + 2 < upperLimit)
                {
                    var lo = theBytes[index];
                    var mi = theBytes[index + 1] << 8;
                    int hi = theBytes[index + 2] << 16;
                    theWords[saveLoc++] = Convert.ToUInt32(hi + mi + lo);
                }
            }
        }

        /// <summary>
        /// Assembles three bytes, low byte first: 0x10, 0x27, 0x00 give 0x002710, which is 10000.
        /// </summary>
        private static uint GetWord(SerialPort port)
        {
            var wordLow = ReadNextByte(port);
            var wordMiddle = ReadNextByte(port) << 8;
            var wordHi = ReadNextByte(port) << 16;
            return Convert.ToUInt32(wordHi + wordMiddle + wordLow);
        }

        /// <summary>
        /// Sends the low, middle and high byte, each echoed. Bits above 23 are dropped.
        /// </summary>
        private void SendWordWithEcho(uint word)
        {
            var buffer = new byte[3];
            buffer[0] = Convert.ToByte((word) & 0x00FF);
            buffer[1] = Convert.ToByte((word & 0xFF00) >> 8);
            buffer[2] = Convert.ToByte((word & 0xFF0000) >> 16);
            SendByteWithEcho(buffer[0]);
            SendByteWithEcho(buffer[1]);
            SendByteWithEcho(buffer[2]);
        }

        private void SendWord(uint word)
        {
            var buffer = new byte[3];
            buffer[0] = Convert.ToByte((word) & 0x00FF);
            buffer[1] = Convert.ToByte((word & 0xFF00) >> 8);
            buffer[2] = Convert.ToByte((word & 0xFF0000) >> 16);
            serialPort.Write(buffer, 0, 1);
            serialPort.Write(buffer, 1, 1);
            serialPort.Write(buffer, 2, 1);
        }

        /// <summary>
        /// A first word of 0xFFFFFF marks an empty slot, and no test is added for it. Otherwise the
        /// record version is checked first, and an unsupported version throws before any test
        /// object is created. Frequency f has its label in word 122+f and a block of seven words
        /// starting at 7·f: noise floor, P1, P2, emission, accepted-block percentage, SNR and
        /// result character.
        /// </summary>
        private void ParseSector12Freq(IReadOnlyList<uint> sectorBuffer)
        {
            if (sectorBuffer[0] == 0xFFFFFF)
            {
                return;
            }

            var recordVersion = sectorBuffer[154];
            LogRecordVersion(recordVersion);

            // Word 136 is sign-extended, so 0xFFFFFF becomes -1, which selects the TE message
            // type.
            var testType = AdjustNegative24BitNumber(sectorBuffer[136]);
            var cortiTestMessage = GetCortiTestMessageFromTestType(testType);

            cortiTestMessage.Id = sectorBuffer[134] + 1;
            cortiTestMessage.RecordVersion = recordVersion;
            cortiTestMessage.ear = Convert.ToChar((sectorBuffer[135] & 0xFF00) / 256);
            cortiTestMessage.testType = testType;
            cortiTestMessage.NumberFrequencies = sectorBuffer[142];
            cortiTestMessage.NamePointer = sectorBuffer[147];
            // A pointer of 255 means the test has no stored name.
            if (cortiTestMessage.NamePointer != NoNamePointer)
            {
                cortiTestMessage.PatientIdentifier2 = identifier2Array?[(int)cortiTestMessage.NamePointer] ?? string.Empty;
                cortiTestMessage.PatientIdentifier1 = identifier1Array?[(int)cortiTestMessage.NamePointer] ?? string.Empty;
            }

            if (cortiTestMessage.RecordVersion >= RecordFormat220)
            {
                cortiTestMessage.AutoStopFlag = ExtractAutoStopFlag(cortiTestMessage.testType,
                    sectorBuffer[156]);
                cortiTestMessage.ReverseFrequencyFlag =
                    ExtractReverseFrequencyFlag(cortiTestMessage.testType, sectorBuffer[157]);
            }

            var index = 0;
            for (var frequencyIndex = 0;
                frequencyIndex < cortiTestMessage.NumberFrequencies;
                index = index + 7, ++frequencyIndex)
            {
                // Example: frequency 2 takes its label from word 124 and its data from words 14 to
                // 20. The label characters are taken high byte first.
                var offset = 122 + frequencyIndex;
                var hi = (sectorBuffer[offset] >> 16) & 0xFF;
                var mi = (sectorBuffer[offset] >> 8) & 0xFF;
                var lo = sectorBuffer[offset] & 0xFF;
                var frequencyLabel = $"{Convert.ToChar(hi)}{Convert.ToChar(mi)}{Convert.ToChar(lo)}";
                cortiTestMessage.AddFrequencyLabel(frequencyLabel);

                var testData = new CortiDataMessage();
                cortiTestMessage.AddTestData(testData);
                testData.FrequencyLabel = frequencyLabel;
                testData.NF = ConvertToDouble(sectorBuffer[index]);

                // For type ≤ 0, P1 is not set. The P2 word of the first frequency is stored as
                // TePeak, and the P2 word of the second frequency, word 9, is stored as
                // TeTestTime.
                if (cortiTestMessage.testType > 0)
                {
                    testData.P1 = ConvertToInt(sectorBuffer[index + 1]);
                    testData.P2 = ConvertToInt(sectorBuffer[index + 2]);
                }
                else
                {
                    if (index == 0)
                    {
                        ((ITeTest)cortiTestMessage).TePeak =
                            testData.P2 = ConvertToInt(sectorBuffer[index + 2]);
                    }

                    if (index == 7)
                    {
                        cortiTestMessage.TeTestTime = ConvertToInt(sectorBuffer[index + 2]);
                    }
                }

                testData.Emission = ConvertToDouble(sectorBuffer[index + 3]);
                testData.NumberOfBlockAcceptedPercent = ConvertToInt(sectorBuffer[index + 4])
                    ;
                testData.SNR = ConvertToDouble(sectorBuffer[index + 5]);

                // Only the low byte is read: 'F' means fail, 'E' error, 'P' pass, and any other
                // character means no result.
                var result = Convert.ToChar((sectorBuffer[index + 6] & 0xFF));
                switch (result)
                {
                    case 'F':
                        testData.Result = Result.Fail;
                        break;
                    case 'E':
                        testData.Result = Result.Error;
                        break;
                    default:
                        testData.Result = result == 'P' ? Result.Pass : Result.NoResult;
                        break;
                }
            }

            cortiTestMessage.CreationDate = ExtractCreationDate(sectorBuffer);
            cortiTestMessage.Protocol = ExtractProtocol(sectorBuffer);
            var oaeTestType = GetOaeTestType(testType);
            Logger.Info($"Test# {cortiTestMessage.Id}, TestProtocol = {cortiTestMessage.Protocol}, TestType = {oaeTestType}");

            if (cortiTestMessage is DpTestMessage)
            {
                var dpTest = (IDpTest) cortiTestMessage;
                // A word is scaled by 2^-23 and converted to decibels with an offset of 92, so
                // 0x800000 scales to 1.0 and gives 92. Word 139 is divided by 30, with integer
                // division, for DP tests and used unchanged otherwise.
                dpTest.TargetP1 = (20 * Math.Log((sectorBuffer[137] * Math.Pow(2, -23)), 10)) + 92;
                dpTest.TargetP2 = (20 * Math.Log((sectorBuffer[138] * Math.Pow(2, -23)), 10)) + 92;
                cortiTestMessage.Blocks = sectorBuffer[139] / 30;
            }
            else
            {
                ((ITeTest)cortiTestMessage).TargetP = (20 * Math.Log((sectorBuffer[137] * Math.Pow(2, -23)), 10)) + 92;
                cortiTestMessage.Blocks = sectorBuffer[139];
            }

            cortiTestMessage.TAvg = cortiTestMessage.Blocks;

            cortiTestMessage.PassSNR = ConvertToDouble(sectorBuffer[140]);
            cortiTestMessage.SaveSetting = sectorBuffer[141];
            cortiTestMessage.PassFrequencies = sectorBuffer[143];
            cortiTestMessage.PassTest = AdjustNegative24BitNumber(sectorBuffer[144]);
            cortiTestMessage.MinPassValue =
                ExtractMinPassValue(cortiTestMessage.testType > 0, sectorBuffer[155]);
            cortiTestMessage.FrequencySet = sectorBuffer[145];
            cortiTestMessage.ProbeSerial = ExtractProbeSerial(sectorBuffer);

            //Calculate Serial number
            var serialNoHi = sectorBuffer[152];
            var serialNoLo = sectorBuffer[153];
            // When word 153 is zero, InstrumentSerialNo is left unset. Otherwise the three
            // characters of word 152, high byte first, are followed by word 153 in decimal, so
            // 'A','B','C' and 1234 give "ABC1234" after leading spaces are trimmed.
            if (serialNoLo != 0)
            {
                var instHi = Convert.ToChar((serialNoHi >> 16) & 0xFF);
                var instMi = Convert.ToChar((serialNoHi >> 8) & 0xFF);
                var instLo = Convert.ToChar(serialNoHi & 0xFF);
                cortiTestMessage.InstrumentSerialNo =
                    string.Format("{0}{1}{2}{3}", instHi, instMi, instLo, serialNoLo).TrimStart();
            }
        }

        /// <summary>
        /// Used only to build the log line.
        /// </summary>
        private string GetOaeTestType(int testType)
        {
            return testType > 0 ? "DP" : "TE";
        }

        /// <summary>
        /// Only -1 yields a TE message; every other type yields DP. The object joins tests before
        /// any of its fields are filled.
        /// </summary>
        private CortiTestMessage GetCortiTestMessageFromTestType(int testType)
        {
            CortiTestMessage cortiTestMessage;
            if (testType == -1)
            {
                cortiTestMessage = new TeTestMessage();
                tests.Add(cortiTestMessage);
            }
            else
            {
                cortiTestMessage = new DpTestMessage();
                tests.Add(cortiTestMessage);
            }

            return cortiTestMessage;
        }

        /// <summary>
        /// Returns null when word 149 is zero. Otherwise each of words 149 to 151 gives three
        /// characters, low byte first, and the result is trimmed.
        /// </summary>
        private string ExtractProbeSerial(IReadOnlyList<uint> sectorBuffer)
        {

            if (sectorBuffer[149] == 0)
            {

                return null;
            }

            var probeSerial = string.Empty;
            for (var i = 149; i <= 151; ++i)
            {
                var hi = (sectorBuffer[i] >> 16) & 0xFF;
                var mi = (sectorBuffer[i] >> 8) & 0xFF;
                var lo = sectorBuffer[i] & 0xFF;

                probeSerial = probeSerial + Convert.ToChar(lo) + Convert.ToChar(mi) + Convert.ToChar(hi);
            }

            return probeSerial.Trim();
        }

        /// <summary>
        /// Each field is two decimal digits: the units in bits 0–3 and the tens in bits 8–11, so a
        /// seconds word of 0x0405 gives 45. The day takes its units from bits 8–11 and its tens
        /// from bits 16–19, so 0x020300 gives 23. The month is word 148 used as a plain number.
        /// Out-of-range parts make the DateTime constructor throw, which ends the transfer through
        /// TransferResults' general catch.
        /// </summary>
        private static DateTime ExtractCreationDate(IReadOnlyList<uint> sectorBuffer)
        {
            var dspSecondsWord = sectorBuffer[84];
            var dspSeconds = (dspSecondsWord & 0x000F) + (((dspSecondsWord & 0x0F00) / 256) * 10);

            var dspMinutesWord = sectorBuffer[85];
            var dspMinutes = (dspMinutesWord & 0x000F) + (((dspMinutesWord & 0x0F00) / 256) * 10);

            var dspHourWord = sectorBuffer[86];
            var dspHours = (dspHourWord & 0x000F) + (((dspHourWord & 0x0F00) / 256) * 10);

            var dspDayWord = sectorBuffer[88];
            var dspDays = ((dspDayWord & 0x0F00) / 256) + ((dspDayWord & 0x000F0000) / 256 * 10 / 256);
            var dspMonths = sectorBuffer[148];

            var dspCentury = sectorBuffer[90];
            var dspYear = (dspCentury & 0x000F) + (((dspCentury & 0x0F00) / 256) * 10) + 2000;
            // Word 91 holds 'P' for afternoon times. The code adds 12 to the hour except for 12 P,
            // so 11 P becomes 23, and 12 without 'P' becomes 0.
            var timeIsPm = ((sectorBuffer[91] & 0x00FF00) / 256) == Convert.ToChar("P");
            if (timeIsPm)
            {
                dspHours += 12;

                if (dspHours == 24)
                {
                    dspHours = 12;
                }
            }
            else if (dspHours == 12)
            {
                dspHours = 0;
            }

            return new DateTime((int)dspYear, (int)dspMonths, (int)dspDays, (int)dspHours, (int)dspMinutes, (int)dspSeconds);
        }

        /// <summary>
        /// Four words give twelve characters, high byte first. Because the length is always 12, the
        /// result is always cut to its first 10 characters and then trimmed.
        /// </summary>
        private static string ExtractProtocol(IReadOnlyList<uint> sectorBuffer)
        {
            var protocol = string.Empty;
            for (var i = 118; i <= 121; ++i)
            {
                var hi = (sectorBuffer[i] >> 16) & 0xFF;
                var mi = (sectorBuffer[i] >> 8) & 0xFF;
                var lo = sectorBuffer[i] & 0xFF;
                protocol = $"{protocol}{Convert.ToChar(hi)}{Convert.ToChar(mi)}{Convert.ToChar(lo)}";
            }

            if (protocol.Length > 10)
                protocol = protocol.Substring(0, 10).Trim();

            return protocol;
        }

        #region HelperFunctions

        /// <summary>
        /// The exception propagates out of the sector loop, and TransferResults maps it to
        /// RecordVersionNotSupported, so one unsupported record stops the whole transfer.
        /// </summary>
        private static void LogRecordVersion(uint recordVersion)
        {
            switch (recordVersion)
            {
                case RecordFormat210:
                case RecordFormat220:
                    Logger.Info($"Corti Record Format {recordVersion}");
                    break;
                default:
                    Logger.Error($"Corti Record Format {recordVersion} is not supported.");
                    throw new RecordNotSupportedException {RecordVersion = recordVersion};
            }
        }

        /// <summary>
        /// Both flags are true for any nonzero sign-extended word. AutoStop applies only to type 0,
        /// reverse frequency to every type ≥ 0.
        /// </summary>
        private static bool ExtractAutoStopFlag(int testType, uint flagValue)
        {
            return testType == 0 && Math.Abs(AdjustNegative24BitNumber(flagValue)) > 0;
        }

        private static bool ExtractReverseFrequencyFlag(int testType, uint flagValue)
        {
            return testType >= 0 && Math.Abs(AdjustNegative24BitNumber(flagValue)) > 0;
        }

        /// <summary>
        /// New-format words carry 0x3A7 in bits 12–23. If bit 0 is clear, bits 1–11 are halved and
        /// biased by -20: 0x3A7050 masks to 80, giving 40 - 20 = 20. With bit 0 set, the whole
        /// sign-extended word is returned. Words without the marker are returned as they are,
        /// except that zero becomes -5 for DP tests.
        /// </summary>
        private static int ExtractMinPassValue(bool isDpProtocol, uint minPassSetting)
        {
            var minimumValue = AdjustNegative24BitNumber(minPassSetting);

            var magic = minimumValue & MinimumValueSettingMagicMask;
            var disable = minimumValue & MinimumValueSettingDisabledMask;
            // Check that the magic number part of the variable is present.
            // If it is, then the variable conforms to the new unit_t format.
            if (magic == MinimumValueSettingMagicNumber)
            {
                if (disable == 0)
                {
                    minimumValue = ((minimumValue & MinimumValueMask) / 2) + MinimumValueBias;
                }
            }
            else
            {
                // If the minimum value is zero it might be because it
                // is a newer firmware that supports improper minimum values that
                // range from -20 to 12.7dB.
                if (isDpProtocol && minimumValue == 0)
                {
                    minimumValue = -5;
                }
            }

            return minimumValue;
        }

        /// <summary>
        /// Copies bit 23 into the top byte: 0xFFFFFF becomes -1 and 0x800000 becomes -8388608.
        /// </summary>
        private static int AdjustNegative24BitNumber(uint value)
        {
            var result = value;
            if ((value & 0x00800000) != 0x00000000)
            {
                result = value | 0xff000000;
            }

            return (int)result;
        }

        /// <summary>
        /// Values strictly above 2^23 become negative by subtracting 2^24, and the result is scaled
        /// by 2^-15. So 0x010000 gives 2 and 0xFF0000 gives -2, while 0x800000 itself stays
        /// positive and gives 256. Convert.ToInt32 rounds to the nearest even value, so 0x00C000,
        /// which is 1.5, gives 2.
        /// </summary>
        private static int ConvertToInt(uint value)
        {
            return Convert.ToInt32((value > Math.Pow(2, 23) ? (value - Math.Pow(2, 24)) : value) * Math.Pow(2, -15));
        }

        /// <summary>
        /// Same scaling as ConvertToInt, without rounding: 0x004000 gives 0.5.
        /// </summary>
        private static double ConvertToDouble(uint value)
        {
            return Convert.ToDouble((value > Math.Pow(2, 23) ? (value - Math.Pow(2, 24)) : value) * Math.Pow(2, -15));
        }

        /// <summary>
        /// Unpacks 40 words into 60 characters. Identifier 1 is built from characters 0–14 and
        /// identifier 2 from characters 15–29; NUL characters are skipped and both results are
        /// trimmed.
        /// </summary>
        private static void ExtractIdentificationData(IReadOnlyList<uint> sectorWordData, ushort offset, out string identifier1, out string identifier2)
        {
            var recordData = new char[RecordLengthUnicode];
            var dspNameData = new byte[120];

            UnpackDspData(sectorWordData, offset, ref recordData, ref dspNameData);

            var identifier1StringBuilder = new StringBuilder();
            var identifier2StringBuilder = new StringBuilder();

            for (var i = Identifier1OffSet; i < IdentifierLength; i++)
            {
                if (recordData[i] != Convert.ToChar(0))
                {
                    identifier1StringBuilder.Append(recordData[i]);
                }

                if (recordData[i + Identifier2Offset] != Convert.ToChar(0))
                {
                    identifier2StringBuilder.Append(recordData[i + Identifier2Offset]);
                }
            }
            
            identifier1 = identifier1StringBuilder.ToString().Trim();
            identifier2 = identifier2StringBuilder.ToString().Trim();
        }

        /// <summary>
        /// Each pair of words holds six bytes, which make three two-byte characters, high byte
        /// first. For example, words 0x004100 and 0x420043 give 'A', 'B', 'C'. Twenty pairs fill 60
        /// characters and 120 raw bytes.
        /// </summary>
        private static void UnpackDspData(IReadOnlyList<uint> sectorWordData, uint offset, ref char[] rawNameInfo,
            ref byte[] rawByteInfo)
        {
            var j = 0;
            var word1 = offset;
            for (var i = 0; i < 20; i++)
            {
                var hi = (sectorWordData[(int)word1] >> 16) & 0xFF;
                var mi = (sectorWordData[(int)word1] >> 8) & 0xFF;
                var character = Convert.ToChar(hi * 256 + mi);
                rawNameInfo[j] = character;

                var lo = (sectorWordData[(int)word1] >> 0) & 0xFF;
                var hi2 = (sectorWordData[(int)word1 + 1] >> 16) & 0xFF;
                character = Convert.ToChar(lo * 256 + hi2);
                rawNameInfo[j + 1] = character;

                var mi2 = (sectorWordData[(int)word1 + 1] >> 8) & 0xFF;
                var lo2 = (sectorWordData[(int)word1 + 1] >> 0) & 0xFF;
                character = Convert.ToChar(mi2 * 256 + lo2);
                rawNameInfo[j + 2] = character;

                rawByteInfo[i * 6 + 0] = Convert.ToByte(hi);
                rawByteInfo[i * 6 + 1] = Convert.ToByte(mi);
                rawByteInfo[i * 6 + 2] = Convert.ToByte(lo);
                rawByteInfo[i * 6 + 3] = Convert.ToByte(hi2);
                rawByteInfo[i * 6 + 4] = Convert.ToByte(mi2);
                rawByteInfo[i * 6 + 5] = Convert.ToByte(lo2);

                j = j + 3;
                word1 = word1 + 2;
            }
        }

        /// <summary>
        /// Builds 25 zero-filled sectors of 252 bytes and places at most 50 names, two per sector,
        /// 120 bytes per record. Identifier 1 starts at byte 0 of the record and identifier 2 at
        /// byte 30, and a null identifier 2 is written as one space. The final loop reverses each
        /// three-byte group, b0 b1 b2 to b2 b1 b0, matching the low-byte-first order in which words
        /// travel; 252 bytes hold exactly 42 pairs of groups.
        /// </summary>
        private static byte[,] CreateSectorImage(IReadOnlyCollection<IDisplayName> patientsToSend)
        {
            var bytesToSend = new byte[NameTotalSectors, NameBytesToSendPerSector];

            for (var i = 0; i < NameTotalSectors; ++i)
            {
                for (var j = 0; j < NameBytesToSendPerSector; ++j)
                {
                    bytesToSend[i, j] = 0;
                }
            }

            if (false == patientsToSend.Any())
            {
                return bytesToSend;
            }

            var count = 0;
            foreach (var patientname in patientsToSend)
            {
                if (count == MaxPatientNames)
                    break;

                var identifier1 = patientname.Identifier1;
                var identifier2 = patientname.Identifier2 ?? " ";

                var recordIndex = count % NameTotalRecordsPerSector;
                var sectorIndex = count / NameTotalRecordsPerSector;
                // Fill data into byteArray
                SetSectorContent(bytesToSend, sectorIndex, recordIndex, 0, identifier1);
                SetSectorContent(bytesToSend, sectorIndex, recordIndex, IdentifierLength, identifier2);

                count++;
            }

            // Swap bytes
            var tmpByte = new byte[6];
            for (var c = 0; c < NameTotalSectors; ++c)
            {
                for (var b = 0; b < NameBytesToSendPerSector; b = b + 6)
                {
                    for (var i = 0; i < 6; i++)
                        tmpByte[i] = bytesToSend[c, b + i];

                    bytesToSend[c, b + 0] = tmpByte[2];
                    bytesToSend[c, b + 2] = tmpByte[0];
                    bytesToSend[c, b + 5] = tmpByte[3];
                    bytesToSend[c, b + 3] = tmpByte[5];
                }
            }

            return bytesToSend;
        }

        /// <summary>
        /// Each character takes two bytes, high byte first. Example: record 1, field offset 15,
        /// third character (position 4) lands at 30 + 120 + 4 = 154.
        /// </summary>
        private static void SetSectorContent(byte[,] bytesToSet, int sectorIndex, int recordindex, uint fieldOffset,
            string field)
        {
            uint position = 0;
            var fieldToCopy = field;

            foreach (var character in fieldToCopy)
            {
                var aCharacter = character;
                var index = fieldOffset * 2 + recordindex * RecordLengthUnicode * 2 + position;
                bytesToSet[sectorIndex, index] = Convert.ToByte(aCharacter / 256);
                bytesToSet[sectorIndex, index + 1] = Convert.ToByte(aCharacter % 256);
                position = position + 2;
            }
        }

        /// <summary>
        /// Returns true on a matching echo. On a mismatch it throws, with both byte values in hex
        /// in the message.
        /// </summary>
        private static bool SendByteWithEcho(SerialPort port, byte value)
        {
            var buffer = new byte[1];
            buffer[0] = Convert.ToByte(value);
            port.Write(buffer, 0, 1);
            var readbackByte = ReadNextByte(port);
            if (true == readbackByte.Equals(value))
            {
                return true;
            }

            throw new Exception("Echo test failed - sent hex " + BitConverter.ToString(new[] { value }) +
                                " received hex:" + BitConverter.ToString(new[] { readbackByte }));
        }

        private bool SendByteWithEcho(byte value)
        {
            return SendByteWithEcho(serialPort, value);
        }

        private uint GetWord()
        {
            return GetWord(serialPort);
        }

        /// <summary>
        /// Sets 8 data bits, no parity and one stop bit, and opens the port if needed. Pending
        /// input is discarded so the handshake sees only bytes sent after this point.
        /// </summary>
        private void InitializePort()
        {
            serialPort.BaudRate = BaudRate;
            serialPort.ReadTimeout = ReadTimeout;
            serialPort.WriteTimeout = WriteTimeOut;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            if (false == serialPort.IsOpen)
                serialPort.Open();
            serialPort.DiscardInBuffer();
        }

        /// <summary>
        /// With the 10000 ms timeout, this gives about 1000 polls of 10 ms. With an infinite
        /// timeout, it waits indefinitely.
        /// </summary>
        private static byte ReadNextByte(SerialPort port)
        {
            // Waits up to ReadTimeout for a byte to arrive, then throws a TimeoutException.
            var waited = 0;
            while (port.BytesToRead < 1)
            {
                if (port.ReadTimeout != SerialPort.InfiniteTimeout && waited >= port.ReadTimeout)
                {
                    throw new TimeoutException("No data received from device");
                }

                Thread.Sleep(10);
                waited += 10;
            }

            try
            {
                return Convert.ToByte(port.ReadByte());
            }
            catch (TimeoutException)
            {
                throw;
            }
        }

        /// <summary>
        /// Two states: bytes are ignored until the escape byte arrives; after that, the first 'v'
        /// byte is answered with the PC byte, followed by a two-second pause. The loop counts
        /// bytes, not time: with ReadTimeout 10000, at most 101 bytes are read before the
        /// TimeoutException, and each read may itself wait up to 10 s.
        /// </summary>
        private void ConnectToDevice()
        {
            // Send <esc>v110<esc>#2400722345#<esc>v130 to PC
            var nextByteTofetch = InputState.Waiting;
            InitializePort();

            int downTime;
            for (downTime = 0; downTime <= serialPort.ReadTimeout; downTime += 100)
            {
                var nextByte = ReadNextByte(serialPort);

                if (nextByteTofetch == InputState.Waiting)
                {
                    if (nextByte == EscResponseByte)
                    {
                        nextByteTofetch = InputState.WaitingGotEscape;
                        RaiseIoActivityEvent();
                    }
                }
                else if (nextByte == VResponseByte)
                {
                    // Send <esc>d242
                    var buffer = new byte[1];
                    buffer[0] = PcResponseByte;
                    serialPort.Write(buffer, 0, 1);
                    Thread.Sleep(WaitTimeToAvoidDspHang);
                    break;
                }
            }

            if (downTime > serialPort.ReadTimeout)
            {
                throw new TimeoutException("Connection timed out");
            }
        }

        /// <summary>
        /// Name sectors start at 0x70000 and step by 256. Each sector holds one record at word 0
        /// and a second at word 40. Reading stops when word 0 is zero, or when word 40 is zero or
        /// 0xFFFFFF after the first record has been stored. The array positions match the
        /// NamePointer values in test records.
        /// </summary>
        private void RetrievePatientNames()
        {
            // Retrieve patient name list from device
            var textBuffer = new uint[86];
            uint nameCounter = 0;
            uint address = 0;
            identifier1Array = new string[MaxPatientNames];
            identifier2Array = new string[MaxPatientNames];

            // Clear text name buffer
            textBuffer[0] = 0;

            // Retrieve patient name list from device
            do
            {
                GetDspSector(NameListAddress + address, textBuffer);
                // Each sector will contain two records, Offset = 256 bytes

                // Break if no record is found for first entry
                if (textBuffer[0] == 0)
                {
                    break;
                }

                address = address + 256;
                identifier1Array[nameCounter] = string.Empty;
                identifier2Array[nameCounter] = string.Empty;
                ExtractIdentificationData(textBuffer, 0, out identifier1Array[nameCounter], out identifier2Array[nameCounter]);

                if (textBuffer[40] == 0 || textBuffer[40] == 0x00ffffff)
                {
                    // Exit loop since there are no more records available in that sector
                    break;
                }

                nameCounter++;
                identifier1Array[nameCounter] = string.Empty;
                identifier2Array[nameCounter] = string.Empty;
                ExtractIdentificationData(textBuffer, 40, out identifier1Array[nameCounter], out identifier2Array[nameCounter]);

                nameCounter++;
            } while (true);
        }

        /// <summary>
        /// In save-all mode the slots form a ring from PointerRead to PointerWrite. When the ring
        /// wraps, reading runs to lastSector and then restarts at 0: read 380, write 3 and last 383
        /// give slots 380–383, then 0–2. In save-last mode, at most the left and right slots are
        /// read. The single buffer is overwritten by each slot.
        /// </summary>
        private void RetrieveTestResults(DspClockMemoryMessage dspClockMemory, uint lastSector)
        {
            if (dspClockMemory.TestCount == 0)
            {
                return;
            }

            var sectorBuffer = new uint[170];
            if (dspClockMemory.IsSaveAllMode)
            {
                Logger.Info("Corti configured for Save All Mode");
                if (dspClockMemory.PointerWrite > dspClockMemory.PointerRead)
                {
                    Logger.Info($"Retrieving {dspClockMemory.TestCount} test results");
                    for (var i = dspClockMemory.PointerRead; i < dspClockMemory.PointerWrite; i++)
                    {
                        ParseRetrievedTestSector(i, sectorBuffer);
                    }
                }
                else
                {
                    Logger.Info($"Retrieving {dspClockMemory.TestCount} test results");
                    for (var i = dspClockMemory.PointerRead; i <= lastSector; i++)
                    {
                        ParseRetrievedTestSector(i, sectorBuffer);
                    }

                    for (uint i = 0; i <= dspClockMemory.PointerWrite - 1; i++)
                    {
                        ParseRetrievedTestSector(i, sectorBuffer);
                    }
                }

                return;
            }
            
            Logger.Info("Corti configured for Save Last Mode");
            Logger.Info($"Retrieving {dspClockMemory.TestCount} test results");

            if (dspClockMemory.HasPointerLeftTest)
            {
                ParseRetrievedTestSector(dspClockMemory.PointerLeft, sectorBuffer);
            }

            if (dspClockMemory.HasPointerRightTest)
            {
                ParseRetrievedTestSector(dspClockMemory.PointerRight, sectorBuffer);
            }
        }

        #endregion

        #endregion

        #region ConstDefines

        /// <summary>
        /// The pause ConnectToDevice takes after answering the handshake.
        /// </summary>
        private const int WaitTimeToAvoidDspHang = 2000;
        private const int NoNamePointer = 255;
        private const uint TestSectorLength = 510;

        private const uint TestStartSector12Frequency = 0xa0000;

        private const uint TestStartSector12Frequency500Tests = 0x90000;

        private const uint NameListAddress = 0x70000;

        // Number of sector to read for patient names
        private const int NameTotalSectors = 25;

        /// <summary>
        /// 258 bytes, 86 three-byte groups, from each name sector.
        /// </summary>
        private const int NameBytesReadFromSector = 258;

        private const int
            NameBytesToSendPerSector = 252; // 2 names per sector

        private const int NameTotalRecordsPerSector = 2; // 2 records per sector
        /// <summary>
        /// Caps the names placed by CreateSectorImage and sizes both identifier arrays.
        /// </summary>
        private const int MaxPatientNames = 50;
        /// <summary>
        /// Sixty characters, 120 bytes, per name record, both when names are unpacked and when they
        /// are uploaded.
        /// </summary>
        private const int RecordLengthUnicode = 60;
        /// <summary>
        /// Bounds identifier 1 when reading and gives identifier 2's character offset when
        /// uploading.
        /// </summary>
        private const int IdentifierLength = 15;

        // TeTest Record format
        const int RecordFormat210 = 210;
        const int RecordFormat220 = 220;

        /// <summary>
        /// Used only by ExtractMinPassValue to recognise and decode new-format minimum pass words.
        /// </summary>
        private const int MinimumValueSettingMagicNumber = 0x3A7000;
        private const int MinimumValueSettingMagicMask = 0xFFF000;
        private const int MinimumValueSettingDisabledMask = 1;
        private const int MinimumValueMask = 0xFFE;
        private const int MinimumValueBias = -20;

        const int Identifier1OffSet = 0;
        const int Identifier2Offset = 15;

        #endregion
    }
}
