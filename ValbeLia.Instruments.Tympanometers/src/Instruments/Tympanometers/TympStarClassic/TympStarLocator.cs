/*
 * Finds a TympStar on a serial port and tells subscribers when one is found or lost. The first
 * subscription to TympStarLocatedEvent registers a callback with the COM port manager, which hands
 * it port streams to probe. A probe sends a patient name query and treats any output reply within
 * ten seconds as a TympStar. A found device is wrapped in a TympStarTympanometer and passed to
 * subscribers. A communication error passes null instead, disposes the client and registers again
 * so probing resumes, while Deactivate releases the client and detaches the port manager.
 */
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input;
using NLog;
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using IxtadorOutputMessage = ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{
    public class TympStarLocator
    {
        private const string ComPortManagerMoniker = "TympStar";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Number of current subscribers, changed under the lock; registration happens only when
        /// the count changes to 1.
        /// </summary>
        private int FoundTympStarEventCount;

        private AutoRepeatClient activeAutoRepeatClient;
        private IComPortManager comPortManager;
        private bool isRegisteredWithComPortManager;

        private TympStarLocator(IComPortManager comPortManager)
        {
            this.comPortManager = ArgumentUtil.VerifyMandatoryArgument(comPortManager, "comPortManager");
        }

        public static TympStarLocator Instance
        {
            get { return SingletonHelper.instance; }
        }

        /// <summary>
        /// Passed to the port manager only when the first subscriber registers, so it must be set
        /// before subscribing.
        /// </summary>
        public Boolean TestDataPort { get; set; }

        public event Action<ITympanometer<Tympanometry>> TympStarLocatedEvent
        {
            add
            {
                if (value == null) { return; }
                var registerPortManager = false;
                lock (this)
                {
                    FoundTympStarEvent += value;
                    FoundTympStarEventCount += 1;
                    // The decision is made inside the lock and the registration runs outside it,
                    // keeping the port manager call out of the lock. The flag stops a second
                    // registration if the count drops to zero and rises again.
                    registerPortManager = ((FoundTympStarEventCount == 1) && !isRegisteredWithComPortManager);
                }
                if (registerPortManager)
                {
                    comPortManager.SetTestDataPort(TestDataPort);
                    // The port settings are 9600 baud, 7 data bits, even parity, two stop bits and
                    // RTS handshaking. The manager offers matching streams to
                    // OnComPortManagerStreamOffer.
                    isRegisteredWithComPortManager = comPortManager.Register(ComPortManagerMoniker, OnComPortManagerStreamOffer, 9600, 7, Parity.Even, StopBits.Two, Handshake.RequestToSend, true);
                }
            }
            remove
            {
                if (value == null) { return; }
                lock (this)
                {
                    FoundTympStarEvent -= value;
                    FoundTympStarEventCount -= 1;
                }
            }
        }

        public TympStarTympanometer LastFoundTympStar { get; private set; }

        /// <summary>
        /// TympStar locator requires that a TympStar be plugged in and shut on to call the event.
        /// </summary>
        private event Action<ITympanometer<Tympanometry>> FoundTympStarEvent;

        private bool OnComPortManagerStreamOffer(Stream stream, string portName)
        {
            Logger.Debug("Testing port " + portName + " for presence of TympStar.");
            IMessage outputMessage = null;
            // The handler signals on the first output message, so WaitOne can return early instead
            // of waiting the full ten seconds.
            var replyWaitHandle = new AutoResetEvent(false);
            Action<IMessage> onMessageReceivedHandler = message =>
            {
                if (message is IOutputMessage)
                {
                    outputMessage = message;
                    replyWaitHandle.Set();
                }
            };
            var autoRepeatClient = new AutoRepeatClient(stream);
            autoRepeatClient.MessageReceivedEvent += onMessageReceivedHandler;
            autoRepeatClient.SendMessage(new PatientNameInputMessage(IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types.Request.Query));
            replyWaitHandle.WaitOne(10000);
            // The handler is detached before the result is checked, so later replies do not change
            // the probe's locals.
            autoRepeatClient.MessageReceivedEvent -= onMessageReceivedHandler;
            // Check to see if serial port connects to TympStar
            if (outputMessage == null)
            {
                Logger.Debug("Port " + portName + " does not seem to be connected to TympStar.");
                autoRepeatClient.Dispose();
                return false;
            }
            // Open serial port and notify using event that TympStar has been located
            Logger.Info("Located TympStar on port " + portName + ".");
            // The probing client is kept as the live connection; its error event drives the reset
            // in OnCommunicationError.
            activeAutoRepeatClient = autoRepeatClient;
            activeAutoRepeatClient.CommunicationErrorEvent += OnCommunicationError;
            LastFoundTympStar = new TympStarTympanometer(autoRepeatClient);
            var foundTympStarEventLocal = FoundTympStarEvent;
            foundTympStarEventLocal?.Invoke(LastFoundTympStar);
            return true;
        }

        private void OnCommunicationError()
        {
            AutoRepeatClient localAutoRepeatClient = null;
            // Taking and clearing the client under the lock shared with Deactivate means only one
            // of the two methods gets the client to dispose.
            lock (this)
            {
                localAutoRepeatClient = activeAutoRepeatClient;
                activeAutoRepeatClient = null;
            }
            Logger.Error("TympStar had a communication error; disposing resources.");
            localAutoRepeatClient.CommunicationErrorEvent -= OnCommunicationError;
            // Subscribers receive null to signal that the TympStar is no longer available.
            LastFoundTympStar = null;
            var foundTympStarEventLocal = FoundTympStarEvent;
            foundTympStarEventLocal?.Invoke(LastFoundTympStar);
            try
            {
                localAutoRepeatClient.Dispose();
            }
            catch (Exception exception)
            {
                Logger.Debug("AutoRepeatClient failed to close, exception '" + exception.Message + "'.");
            }
            // Unregistering and registering again makes the port manager offer ports anew, so
            // probing restarts; the null checks cover a locator that has already been deactivated.
            comPortManager?.Unregister(ComPortManagerMoniker);
            comPortManager?.Register(ComPortManagerMoniker, OnComPortManagerStreamOffer, 9600, 7, Parity.Even, StopBits.Two, Handshake.RequestToSend, true);
        }

        public void Deactivate()
        {
            AutoRepeatClient localAutoRepeatClient = null;
            lock (this)
            {
                localAutoRepeatClient = activeAutoRepeatClient;
                activeAutoRepeatClient = null;
            }
            if (localAutoRepeatClient != null)
            {
                localAutoRepeatClient.CommunicationErrorEvent -= OnCommunicationError;
                localAutoRepeatClient.Dispose();
            }
            // With the manager cleared, a later communication error cannot register the locator
            // again.
            comPortManager = null;
            LastFoundTympStar = null;
            Logger.Info("Deactivated TympStarLocator.");
        }

        private class SingletonHelper
        {
            /// <summary>
            /// The single instance is built around ComPortManager.Instance, which supplies the
            /// manager the private constructor requires.
            /// </summary>
            internal static readonly TympStarLocator instance = new TympStarLocator(ComPortManager.Instance);
        }
    }
}
