/*
 * Wraps a CortiLocator driver behind the OAE controller interfaces and re-raises its
 * request-ended, confirmation, connection-status and IO-activity callbacks as this class's own
 * events. The constructor builds the driver from the shared configuration. Later changes to the
 * Corti configuration arrive through PropertyChanged, and only the erase-confirmation flag is
 * pushed on to the driver. When the driver connects on a port other than the stored one, that port
 * is written back to the configuration and saved on a thread-pool thread. Interface calls pass
 * straight to the driver, and Dispose disposes it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.Instruments.OAE.Corti;

using ConnectionStatus = ValbeLia.Instruments.Common.ConnectionStatus;
using InstrumentConnectionHandler = ValbeLia.Instruments.Common.InstrumentConnectionHandler;
using RequestEndedEventHandler = ValbeLia.IxtadorOAEScreener.Model.RequestEndedEventHandler;
using RequestEndedEventArgs = ValbeLia.IxtadorOAEScreener.Model.RequestEndedEventArgs;
using UserConfirmationRequestEventHandler = ValbeLia.IxtadorOAEScreener.Model.UserConfirmationRequestEventHandler;

namespace ValbeLia.IxtadorSuiteCore.Domain.OAE.Corti
{
    /// <summary>
    /// A shell of the Corti driver and its configuration and behaviors.
    /// </summary>
    public class CortiShell : IOAEControllable, IControllable, IDisposable
    {

        #region instance fields

        /// <summary>
        /// Created once in the constructor and owned by this shell; Dispose releases it.
        /// </summary>
        private readonly CortiLocator driver;
        /// <summary>
        /// Not readonly because it is replaced when the configuration reports a CortiConfiguration
        /// change, so handlers always read the latest instance.
        /// </summary>
        private ICortiConfiguration cortiConfiguration;
        private readonly IConfiguration configuration;

        #endregion


        #region instance properties

        public string Description { get { return "Corti"; } }

        #endregion


        #region instance events

        public event Action IoActivityEvent;
        public event InstrumentConnectionHandler ConnectionStatusChanged;
        public event RequestEndedEventHandler RequestEnded;
        public event UserConfirmationRequestEventHandler ConfirmationRequest;

        #endregion


        #region constructors

        public CortiShell(IConfiguration configuration)
        {
            this.configuration = configuration.VerifyMandatoryArgument("configuration");

            this.cortiConfiguration = configuration.CortiConfiguration;
            // Detects configuration changes
            ((INotifyPropertyChanged)configuration.GeneralConfiguration).PropertyChanged += OnConfiguarationChanged;

            // Port name and erase flag are captured from the configuration as it is now. The last
            // argument is true only when the general configuration selects Corti as the OAE
            // connection.
            this.driver = new CortiLocator(
                ComPortManager.Instance,
                OnRequestEnded,
                OnRequestConfirmation,
                OnConnectionStatusChanged,
                this.cortiConfiguration.PortName,
                this.cortiConfiguration.RequireConfirmationToEraseTests,
                OAEConnectionChoices.Corti.Equals(configuration.GeneralConfiguration.OAEConnection));
            // Relays driver IO activity and does nothing when no one has subscribed.
            this.driver.IoActivityEvent += () =>
            {
                if (IoActivityEvent != null)
                    IoActivityEvent();
            };
        }

        #endregion


        #region event handlers

        private void OnConfiguarationChanged(object sender, PropertyChangedEventArgs args)
        {
            // Other property names are ignored. A new port name in the replaced configuration is
            // not passed to the driver here; only the erase-confirmation flag is.
            if ("CortiConfiguration" == args.PropertyName)
            {
                this.cortiConfiguration = this.configuration.CortiConfiguration;
                this.driver.RequireConfirmationToEraseTests = this.cortiConfiguration.RequireConfirmationToEraseTests;
            }
        }


        private void OnConnectionStatusChanged(ConnectionStatus connectionStatus)
        {
            if (this.ConnectionStatusChanged != null)
                this.ConnectionStatusChanged(connectionStatus);
            // Subscribers hear the status first. Example: with COM3 stored, a connection on COM5
            // stores COM5 and saves it, and a later connection on COM5 saves nothing.
            if (ConnectionStatus.Connected == connectionStatus && this.cortiConfiguration.PortName != this.driver.ConnectedPortName)
            {
                // Remember COM port
                this.cortiConfiguration.PortName = this.driver.ConnectedPortName;
                // Saving on the thread pool keeps the driver's callback from waiting on the save.
                ThreadPool.QueueUserWorkItem(o => this.cortiConfiguration.Save());
            }
        }


        /// <summary>
        /// Forwards the driver's sender and arguments unchanged.
        /// </summary>
        private void OnRequestConfirmation(Object sender, UserConfirmationRequestEventArgs args)
        {
            if (this.ConfirmationRequest != null)
                this.ConfirmationRequest(sender, args);
        }

        private void OnRequestEnded(Object sender, RequestEndedEventArgs args)
        {
            if (this.RequestEnded != null)
                this.RequestEnded(sender, args);
        }

        #endregion

        #region interface IOAEControllable

        void IOAEControllable.ClearDevice()
        {
            this.driver.ClearDevice();
        }

        void IOAEControllable.GetFirmwareVersions()
        {
            this.driver.DetermineFirmwareVersions();
        }

        /// <summary>
        /// Belongs to IControllable and maps a test request to the driver's transfer of tests.
        /// </summary>
        void IControllable.RequestTests()
        {
            this.driver.TransferTests();
        }

        void IOAEControllable.TransferPatients(List<IDisplayName> patients)
        {
            this.driver.TransferPatients(patients);
        }

        #endregion

        public void Dispose()
        {
            this.driver.Dispose();
        }
    }
}
