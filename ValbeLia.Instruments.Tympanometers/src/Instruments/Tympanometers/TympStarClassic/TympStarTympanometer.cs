/*
 * Connects a TympStar instrument's message channel to the tympanometer interface. It forwards I/O
 * activity, stamps each incoming test with the instrument's description and serial number before
 * raising it, and turns error and summary messages into user-facing events. RequestTests starts a
 * run that asks the instrument for test 1; a thread-pool worker then requests each next number
 * only after a channel handler reports the reply to the previous one. The worker and the three
 * handlers share a requested test number and an arrival flag, guarded by one lock object and
 * handed over with Monitor.Wait and PulseAll. A run ends on a negative reply, a mismatched test
 * number, 15 seconds of silence, or after test 26.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Types;
using NLog;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{
    public class TympStarTympanometer : NotifyPropertyChanged, ITympanometer<Tympanometry>
    {
        public TympStarTympanometer(IMessageChannel tympStarMessageChannel)
        {
            // Created before any handler is subscribed, because every handler locks on it.
            updateTestBatteryObject = new object();

            // The managed wrapper delivers parsed tests, errors and unrecognised messages; the
            // handlers below use these both to raise events and to advance or stop a request run.
            messageChannel = new ManagedMessageChannel(ArgumentUtil.VerifyMandatoryArgument(tympStarMessageChannel, "tympStarMessageChannel"));
            messageChannel.NewTestEvent += OnNewTestEvent;
            messageChannel.ErrorMessageEvent += OnErrorMessageEvent;
            messageChannel.UnknownMessageEvent += OnMessageChannelUnsupportedTestEvent;

            propertyFactory = new PropertyFactory<TympStarTympanometer>(OnPropertyChangedEvent);
            // The serial number stays "000" until SetSerialNumber replaces it; this value and the
            // description are copied onto every incoming test.
            propertyFactory.CreateProperty(SerialNumberPropertyName, out serialNumberProperty, new ShortText("000"));

            propertyFactory.CreateProperty(DescriptionPropertyName, out descriptionProperty, new ShortText("TympStar"));
            propertyFactory.CreateProperty(LastNewTestPropertyName, out lastNewTestProperty);
            // I/O activity is taken from the unwrapped channel rather than the managed wrapper.
            tympStarMessageChannel.IoActivityEvent += OnIoActivityEvent;
        }

        public bool IsEnabled => true;
        public ShortText SerialNumber => serialNumberProperty.Value;
        public ShortText Description => descriptionProperty.Value;
        public ITestBattery TympanometryTestBattery => null;
        public TympanometerTypes TympanometerType => TympanometerTypes.TympStar;
        public Version FirmwareVersion => null;
        public ReadDataType ReadDataType { get; set; }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns without sending anything while a run is pending. The state is set under the lock
        /// before the first message goes out, so a quick reply is already recorded as the answer
        /// for test 1.
        /// </summary>
        public void RequestTests()
        {
            lock (updateTestBatteryObject)
            {
                if (updateTestBatteryLastTestNumberRequested > 0)
                {
                    return;
                }

                updateTestBatteryLastTestNumberRequested = 1;
                updateTestBatteryLastTestNumberArrived = null;
            }

            Logger.Info("TympStarTympanometer, RequestTests: send message for TransmitTestDataInputMessage");
            messageChannel.SendMessage(new TransmitTestDataInputMessage(1));
            // The worker does the waiting, so this call returns at once.
            ThreadPool.QueueUserWorkItem(RequestNextTestNumberAsyncTask);
        }

        /// <summary>
        /// Each pass waits for the reply to the current number, then either requests the next
        /// number or clears both fields and exits. The send happens outside the lock so handlers
        /// can record the reply meanwhile. Example: true replies for tests 1 to 25 lead to requests
        /// 2 to 26; after the reply to 26, 27 &gt; 26 ends the run, so there are at most 26
        /// requests.
        /// </summary>
        private void RequestNextTestNumberAsyncTask(object state)
        {
            while (true)
            {
                var requestTestNumber = 0;
                lock (updateTestBatteryObject)
                {
                    if (updateTestBatteryLastTestNumberRequested == 0)
                    {
                        break;
                    }

                    // A reply that came before this point is taken at once; otherwise Wait
                    // releases the lock until a handler pulses or 15000 ms pass. Handlers pulse
                    // only while a request is pending, and a timeout ends the run with the state
                    // cleared.
                    if (updateTestBatteryLastTestNumberArrived.HasValue || Monitor.Wait(updateTestBatteryObject, 15000))
                    {
                        // A false value comes from an error reply or from a summary carrying
                        // another test number; either one stops later numbers from being
                        // requested.
                        if (!updateTestBatteryLastTestNumberArrived.HasValue || !updateTestBatteryLastTestNumberArrived.Value || updateTestBatteryLastTestNumberRequested + 1 > 26)
                        {
                            updateTestBatteryLastTestNumberRequested = 0;
                            updateTestBatteryLastTestNumberArrived = null;
                            break;
                        }

                        updateTestBatteryLastTestNumberRequested++;
                        requestTestNumber = updateTestBatteryLastTestNumberRequested;
                        // Cleared so the next pass waits for the reply to the new number instead
                        // of reusing this one.
                        updateTestBatteryLastTestNumberArrived = null;
                    }
                    else
                    {
                        updateTestBatteryLastTestNumberRequested = 0;
                        updateTestBatteryLastTestNumberArrived = null;
                        break;
                    }
                }

                if (requestTestNumber > 0)
                {
                    messageChannel.SendMessage(new TransmitTestDataInputMessage(requestTestNumber));
                }
            }
        }

        /// <summary>
        /// Any parsed test counts as the reply to the pending request, whatever its number.
        /// Reflexes inside a reflex growth test get the description and origin but not the serial
        /// number. Subscribers see NewTestEvent before the last-test property changes.
        /// </summary>
        private void OnNewTestEvent(IEnumerable<Tympanometry> newTests)
        {
            lock (updateTestBatteryObject)
            {
                if (updateTestBatteryLastTestNumberRequested > 0)
                {
                    updateTestBatteryLastTestNumberArrived = true;
                    Monitor.PulseAll(updateTestBatteryObject);
                }
            }

            foreach (var test in newTests)
            {
                test.InstrumentDescription = descriptionProperty.Value;
                test.InstrumentSerialNumber = serialNumberProperty.Value;
                test.OriginatingDevice = TympanometerTypes.TympStar;

                var reflexGrowthTympanometry = test as ReflexGrowthTympanometry;
                if (reflexGrowthTympanometry != null)
                {
                    foreach (var reflexTympanometry in reflexGrowthTympanometry.Reflexes)
                    {
                        reflexTympanometry.InstrumentDescription = descriptionProperty.Value;
                        reflexTympanometry.OriginatingDevice = TympanometerTypes.TympStar;
                    }
                }

                NewTestEvent?.Invoke(test);
                lastNewTestProperty.Value = test;
            }
        }

        /// <summary>
        /// Receives messages the channel could not turn into tests. A summary message still answers
        /// the pending request: the flag becomes true only when its number matches. For example, a
        /// summary for test 4 while 5 is pending ends the run. Its test type then picks a short
        /// name for UnsupportedTestEvent, and other types raise nothing.
        /// </summary>
        private void OnMessageChannelUnsupportedTestEvent(IMessage errorMessage)
        {
            if (errorMessage == null)
            {
                Logger.Info("TympStar tympanometer received unknown message event and not able to determine test type.");
                return;
            }

            var summaryOutputMessage = errorMessage as SummaryOutputMessage;

            if (summaryOutputMessage == null)
            {
                Logger.Info("TympStar tympanometer received unknown message event and not able to determine test type.");
                return;
            }

            var testNumber = summaryOutputMessage.TestNumber;
            lock (updateTestBatteryObject)
            {
                if (updateTestBatteryLastTestNumberRequested > 0)
                {
                    updateTestBatteryLastTestNumberArrived = testNumber == updateTestBatteryLastTestNumberRequested;
                    Monitor.PulseAll(updateTestBatteryObject);
                }
            }

            var testType = summaryOutputMessage.TestType;

            if (Equals(testType, TestType.MultipleFrequencyScreen1)
                || Equals(testType, TestType.MultipleFrequencyScreen2)
                || Equals(testType, TestType.MultipleFrequencyScreen3))
            {
                UnsupportedTestEvent?.Invoke("MultiHz");
            }
            else if (Equals(testType, TestType.AcousticReflexSensitization))
            {
                UnsupportedTestEvent?.Invoke("ARSensi");
            }
            else if (Equals(testType, TestType.Arlt))
            {
                UnsupportedTestEvent?.Invoke("ARLT");
            }
        }

        /// <summary>
        /// Codes 2, 3 and 4, and code 101 with subcode 278, raise a localized phrase, while code 11
        /// raises nothing. These codes, and 101 with any subcode, go on to the request check; every
        /// other code returns at once and leaves the run waiting.
        /// </summary>
        private void OnErrorMessageEvent(ErrorOutputMessage errorMessage)
        {
            Logger.Error($"TympStar Error Message:  {errorMessage}");

            switch (errorMessage.ErrorCode)
            {
                case 101:
                    if (errorMessage.ErrorSubCode == 278)
                    {
                        MessageErrorEvent?.Invoke(Properties.Resources.TympstarTestInProgressPhrase);
                    }
                    break;
                case 2:
                    MessageErrorEvent?.Invoke(Properties.Resources.TympStarStateErrorPhrase);
                    break;
                case 3:
                    MessageErrorEvent?.Invoke(Properties.Resources.TympStarModeErrorPhrase);
                    break;
                case 4:
                    MessageErrorEvent?.Invoke(Properties.Resources.TympStarModeStateErrorPhase);
                    break;
                case 11:
                    break;
                default:
                    return;
            }

            // The subcode is read as a test number. For example, code 11 with subcode 5 while test
            // 5 is pending sets the flag to false, and the worker stops without requesting 6.
            var testNumber = errorMessage.ErrorSubCode;
            lock (updateTestBatteryObject)
            {
                if (updateTestBatteryLastTestNumberRequested == 0)
                {
                    return;
                }

                if (testNumber != updateTestBatteryLastTestNumberRequested)
                {
                    return;
                }

                updateTestBatteryLastTestNumberArrived = false;
                Monitor.PulseAll(updateTestBatteryObject);
            }
        }

        /// <summary>
        /// Forwarded with null sender and arguments.
        /// </summary>
        private void OnIoActivityEvent()
        {
            IoActivityEvent?.Invoke(null, null);
        }

        public event Action<object, EventArgs> IoActivityEvent;
        public event Action<Tympanometry> NewTestEvent;
        public event Action<string> UnsupportedTestEvent;
        public event Action<string> MessageErrorEvent;
        public event Action<int, EventArgs> InstrumentErrorMessage;

        public void SetSerialNumber(ShortText newSerialNumber)
        {
            serialNumberProperty.Value = newSerialNumber;
        }

        private static string GetPropertyName(Expression<Func<TympStarTympanometer, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private readonly PropertyFactory<TympStarTympanometer> propertyFactory;
        private readonly Property<ShortText> serialNumberProperty;
        private readonly Property<Tympanometry> lastNewTestProperty;
        private readonly Property<ShortText> descriptionProperty;

        public static readonly string SerialNumberPropertyName = GetPropertyName(x => x.SerialNumber);
        public static readonly string DescriptionPropertyName = GetPropertyName(x => x.Description);
        public static readonly string LastNewTestPropertyName = GetPropertyName(x => x.TympanometryTestBattery);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ManagedMessageChannel messageChannel;
        private readonly object updateTestBatteryObject;
        /// <summary>
        /// 0 means no run is pending; otherwise this holds the number last sent, from 1 to 26.
        /// </summary>
        private int updateTestBatteryLastTestNumberRequested;
        /// <summary>
        /// null means no reply yet, true means advance to the next number, and false means stop the
        /// run.
        /// </summary>
        private bool? updateTestBatteryLastTestNumberArrived;
    }
}
