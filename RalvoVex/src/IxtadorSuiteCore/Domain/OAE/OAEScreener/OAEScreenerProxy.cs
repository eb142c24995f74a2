/*
 * Wraps an IOAEScreener so that its events reach subscribers on the WPF application dispatcher and
 * its control calls run off the caller's thread. Property reads pass straight through to the
 * wrapped screener. The constructor hooks the screener's four events to private handlers, and each
 * handler queues a re-raise of the matching proxy event with the proxy as sender. CreateProxy is
 * the entry point; it returns null for a null screener and otherwise always builds the
 * controllable subclass, whose four control methods each queue the wrapped call on the thread
 * pool.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.OAE.OAEScreener
{
    public class OAEScreenerProxy : IOAEScreener
    {
        /// <summary>
        /// The wrapped screener; every property getter reads from it, and the constructor
        /// subscribes to its events.
        /// </summary>
        private readonly IOAEScreener oaeScreener;

        public OAEScreenerProxy(IOAEScreener oaeScreener)
        {
            this.oaeScreener = oaeScreener.VerifyMandatoryArgument("oaeScreener");
            oaeScreener.PropertyChanged += OnOAEScreenerPropertyChanged;
            oaeScreener.RequestEnded += OnRequestEnded;
            oaeScreener.UserConfirmationRequest += this.OnConfirmationRequest;
            oaeScreener.IoActivityEvent += this.OnIoActivityEvent;
        }

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc/>
        public event UserConfirmationRequestEventHandler UserConfirmationRequest;

        /// <inheritdoc/>
        public event RequestEndedEventHandler RequestEnded;

        /// <inheritdoc/>
        public event Action IoActivityEvent;

        /// <inheritdoc/>
        public bool IsEnabled => this.oaeScreener.IsEnabled;

        /// <inheritdoc/>
        public Version FirmwareVersion => this.oaeScreener.FirmwareVersion;

        /// <inheritdoc/>
        public ShortText SerialNumber => this.oaeScreener.SerialNumber;

        /// <inheritdoc/>
        public ShortText Description => this.oaeScreener.Description;

        /// <inheritdoc/>
        public OAEScreenerType OAEScreenerType => this.oaeScreener.OAEScreenerType;

        /// <inheritdoc/>
        public ReadDataType ReadDataType => this.oaeScreener.ReadDataType;

        /// <summary>
        /// Proxy method for the OAE Screener.
        /// </summary>
        /// <param name="sender">Screener creating the event.</param>
        /// <param name="e">Argument of the event.</param>
        private void OnOAEScreenerPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // BeginInvoke queues the call and returns at once, so the screener's thread never
            // waits for the user interface; the null check on PropertyChanged happens when the
            // dispatcher runs the call, not when the source raised it.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                () =>
                {
                    this.PropertyChanged?.Invoke(this, e);
                });
        }

        /// <summary>
        /// Same marshalling as the property handler; the original RequestEndedEventArgs object is
        /// handed on unchanged, and only the sender becomes the proxy.
        /// </summary>
        private void OnRequestEnded(object? sender, RequestEndedEventArgs args)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
              () =>
              {
                  this.RequestEnded?.Invoke(this, args);
              });
        }

        private void OnConfirmationRequest(object? sender, UserConfirmationRequestEventArgs args)
        {
            // The confirmation request is delivered asynchronously, so the screener's raising
            // thread has returned before any subscriber sees it.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
              () =>
              {
                  this.UserConfirmationRequest?.Invoke(this, args);
              });
        }

        private void OnIoActivityEvent()
        {
            // IoActivityEvent carries no sender or arguments, so only the timing and thread of
            // delivery change.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
              () =>
              {
                  this.IoActivityEvent?.Invoke();
              });
        }

        #region Temporary, Temorary, Temorary Solution, Donno Me! Seriously, DONNO!



        /// <inheritdoc />
        /// T30074
        public void SetSerialNumber(ShortText sn)
        {
        }
        #endregion

        /// <summary>
        /// A non-null screener always gets the controllable subclass, so one that does not
        /// implement IOAEControllable reaches that subclass's constructor check rather than a plain
        /// proxy.
        /// </summary>
        public static IOAEScreener CreateProxy(IOAEScreener screener)
        {
            return screener == null ? null : new ControablleOaeScreenerProxy(screener);
        }

        private class ControablleOaeScreenerProxy : OAEScreenerProxy, IOAEControllable
        {
            private readonly IOAEControllable iControllable;

            public ControablleOaeScreenerProxy(IOAEScreener oaeScreener) : base(oaeScreener)
            {
                // The `as` cast yields null when the screener does not implement IOAEControllable,
                // and that null is what VerifyMandatoryArgument receives; the base constructor has
                // already subscribed to the events by then.
                this.iControllable =
                    (oaeScreener as IOAEControllable).VerifyMandatoryArgument("oaeScreener");
            }

            /// <inheritdoc />
            public void TransferPatients(List<IDisplayName> patients)
            {
                // The call is queued and this method returns before the transfer starts; the
                // lambda captures the caller's list reference, so changes the caller makes to that
                // list before the work item runs are seen by the transfer.
                _ = System.Threading.ThreadPool.QueueUserWorkItem(c =>
                  {
                      this.iControllable.TransferPatients(patients);
                  });
            }

            /// <inheritdoc />
            public void ClearDevice()
            {
                _ = System.Threading.ThreadPool.QueueUserWorkItem(c =>
                  {
                      this.iControllable.ClearDevice();
                  });
            }

            /// <inheritdoc/>
            public void GetFirmwareVersions()
            {
                _ = System.Threading.ThreadPool.QueueUserWorkItem(c =>
                  {
                      this.iControllable.GetFirmwareVersions();
                  });
            }

            /// <inheritdoc />
            public void RequestTests()
            {
                _ = System.Threading.ThreadPool.QueueUserWorkItem(c =>
                  {
                      this.iControllable.RequestTests();
                  });
            }
        }

    }
}
