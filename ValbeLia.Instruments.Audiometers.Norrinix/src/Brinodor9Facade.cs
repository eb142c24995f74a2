/*
 * Builds and rebuilds the single device object behind the facade, driven by callbacks from
 * CommunicationUtil. Create stores the port name and serial number, creates a named property whose
 * change notifications are forwarded through PropertyChanged, and registers a stream callback for
 * that port. Each callback wraps the stream in a Client, builds a Brinodor9AutoTymp, copies the
 * serial and probe serial numbers onto it, hooks its error event and stores it in the property.
 * Create must run before any other member, since the others read brinodor9AutoTympProperty without
 * checking it for null.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.Instruments.Audiometers.Norrinix.Communication;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using NLog;

namespace ValbeLia.Instruments.Audiometers.Norrinix
{
    /// <summary>
    /// One shared Brinodor9AutoTymp instance is held in a property and exposed as both audiometer and
    /// tympanometer; it is replaced after each communication error.
    /// </summary>
    public static class Brinodor9Facade
    {
        /// <summary>
        /// Derived once from the IBrinodor9Facade member expression and used as the name of the
        /// property that Create builds, so the name follows that member if it is renamed.
        /// </summary>
        public static readonly String Brinodor9AudiometerPropertyName = GetPropertyName(x => x.Brinodor9Audiometer);

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        private static ValbeLia.IxtadorCore.Framework.Property.Property<Brinodor9AutoTymp> brinodor9AutoTympProperty;
        private static string serialPortName;
        private static ShortText deviceSerialNumber;
        private static ShortText deviceProbeSerialNumber = null;

        public static event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Create the audiometer and tympanometer properties.
        /// </summary>
        public static void Create(string serialPort,ShortText serialNumber)
        {
            // Only the first call has any effect: later calls, even with a different port or
            // serial number, are ignored.
            if (brinodor9AutoTympProperty == null)
            {
                var propertyFactory = new PropertyFactory<IBrinodor9Facade>(OnPropertyChangedEvent);
                propertyFactory.CreateProperty(Brinodor9AudiometerPropertyName, out brinodor9AutoTympProperty);
                serialPortName = serialPort;
                deviceSerialNumber = serialNumber;

                // The lambda runs with a stream for serialPortName; until it runs, the property
                // holds no instance.
                CommunicationUtil.RegisterForComPort(stream =>
                {
                    var brinodor9AutoTymp = new Brinodor9AutoTymp(new Client(stream));
                    brinodor9AutoTymp.SetSerialNumber(deviceSerialNumber);
                    brinodor9AutoTymp.ProbeSerialNumber = deviceProbeSerialNumber;
                    // Subscribing here is what lets a failed connection trigger the rebuild in
                    // OnNorrinix_CommunicationErrorEvent.
                    brinodor9AutoTymp.CommunicationErrorEvent += OnNorrinix_CommunicationErrorEvent;
                    brinodor9AutoTympProperty.Value = brinodor9AutoTymp; 
                }, serialPortName);
            }  

        }

        /// <summary>
        /// Relays every change raised by the property created in Create to the static
        /// PropertyChanged event, with the original source and arguments.
        /// </summary>
        private static void OnPropertyChangedEvent(
           object source,
           PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(source, propertyChangedEventArgs);
            }
        }

        public static Brinodor9AutoTymp Brinodor9Audiometer
        {
            // Reading this before Create throws NullReferenceException, because the property field
            // is still null.
            get { return brinodor9AutoTympProperty.Value; }
        }

        /// <summary>
        /// Same object as Brinodor9Audiometer; callers should not dispose one without affecting the
        /// other.
        /// </summary>
        public static Brinodor9AutoTymp Brinodor9Tympanometer
        {
            get { return brinodor9AutoTympProperty.Value; }
        }

        public static void ClearTympanometryBuffer()
        {
            // Both checks are needed: the property may never have been set, or it may have been
            // set to null by the error handler.
            if (!brinodor9AutoTympProperty.IsEmpty && brinodor9AutoTympProperty.Value != null)
            {
                brinodor9AutoTympProperty.Value.ClearTympanometryBuffer();    
            }
        }

        private static String GetPropertyName(Expression<Func<IBrinodor9Facade, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Each instance built here or in Create subscribes to this handler, so every error repeats
        /// the same cycle: unregister, dispose, clear, register again on the stored port.
        /// </summary>
        private static void OnNorrinix_CommunicationErrorEvent(object sender, EventArgs e)
        {
            Logger.Error("IXTADOR 39 Communications Error");
            CommunicationUtil.UnRegisterForComPort();
            if (brinodor9AutoTympProperty.Value != null)
            {
                brinodor9AutoTympProperty.Value.Dispose();
            }
            // Clearing the value means readers of Brinodor9Audiometer get null until a new stream
            // arrives.
            brinodor9AutoTympProperty.Value = null;

            // re-register for communication on port
            CommunicationUtil.RegisterForComPort(stream =>
            {
                brinodor9AutoTympProperty.Value = new Brinodor9AutoTymp(new Client(stream));
                brinodor9AutoTympProperty.Value.SetSerialNumber(deviceSerialNumber);
                brinodor9AutoTympProperty.Value.ProbeSerialNumber = deviceProbeSerialNumber;
                brinodor9AutoTympProperty.Value.CommunicationErrorEvent += OnNorrinix_CommunicationErrorEvent;
            }, serialPortName);
        }
    }
}
