#region Using

using System;
using System.ComponentModel;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

using ValbeLia.IxtadorOAEScreener.Model;

#endregion Using

namespace ValbeLia.IxtadorOAEScreener.Source.ModelEntity
{
	/// <summary>
	/// Defines an OAEScreener with some abstract properties and methods.
	/// </summary>
	public abstract class OAEScreener : NotifyPropertyChanged, IOAEScreener, IDisposable
	{
		#region Public Events

		/// <summary>
		/// Event for user confirmation request to delete tests from device.
		/// </summary>
		public event UserConfirmationRequestEventHandler UserConfirmationRequest;

		/// <summary>
		/// Event for indicating that a request has ended.
		/// </summary>
		public event RequestEndedEventHandler RequestEnded;

		/// <summary>
		/// Indicate the OaeScreener has communicated device before current time
		/// </summary>
		public event Action IoActivityEvent;

		#endregion Public Events

		#region Public Properties

		/// <summary>
		/// Gets or sets the type of data to read.
		/// </summary>
		public ReadDataType ReadDataType { get; set; }

		#endregion Public Properties

		#region Protected Methods

		/// <summary>
		/// Called when [confirmation request].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="UserConfirmationRequestEventArgs" /> instance containing the event data.</param>
		protected virtual void OnConfirmationRequest (object sender, UserConfirmationRequestEventArgs e)
		{
			// With no subscriber the request is dropped. This is virtual so subclasses can handle
			// the confirmation before subscribers see it.
			if (UserConfirmationRequest != null)
				UserConfirmationRequest (sender, e);
		}

		/// <summary>
		/// Raises the <see cref="E:RequestEnded" /> event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="RequestEndedEventArgs" /> instance containing the event data.</param>
		protected void OnRequestEnded (object sender, RequestEndedEventArgs args)
		{
			// Unlike OnConfirmationRequest, this cannot be overridden. Every subclass reports
			// request completion the same way.
			if (RequestEnded != null)
				RequestEnded (sender, args);
		}

		/// <summary>
		/// This function called to notify io activity event.
		/// </summary>
		protected void OnIoActivityEvent ()
		{
			// The event carries no data. Subscribers only learn that device I/O has happened, not
			// what was exchanged.
			if (IoActivityEvent != null) IoActivityEvent();
		}

		#endregion Protected Methods

		#region Public Methods

		/// <summary>
		/// Release all resources.
		/// </summary>
		public abstract void Dispose ();

		/// <summary>
		/// Set serial number for device.
		/// </summary>
		public abstract void SetSerialNumber (ShortText sn);

		#endregion Public Methods

		#region Protected Constructors

		/// <summary>
		/// Only concrete screener types can be created. They must supply the abstract members and
		/// Dispose.
		/// </summary>
		protected OAEScreener ()
		{
		}

		#endregion Protected Constructors

		#region Public Fields

		/// <summary>
		/// These names come from property expressions, so renaming a property keeps the string in
		/// step. Use them when raising PropertyChanged instead of literal names.
		/// </summary>
		public static readonly String IsEnabledPropertyName = TypeUtil.GetPropertyName<OAEScreener> (x => x.IsEnabled);
		public static readonly string SerialNumberPropertyName = TypeUtil.GetPropertyName<OAEScreener> (x => x.SerialNumber);
		public static readonly string DescriptionPropertyName = TypeUtil.GetPropertyName<OAEScreener> (x => x.Description);

		#endregion Public Fields

		#region Public Abstract Properties

		/// <summary>
		/// These are read-only here. Their values come from the subclass, and the serial number
		/// changes only through SetSerialNumber.
		/// </summary>
		public abstract Boolean IsEnabled { get; }
		public abstract OAEScreenerType OAEScreenerType { get; }
		public abstract ShortText SerialNumber { get; }
		public abstract ShortText Description { get; }
		public abstract Version FirmwareVersion { get; }

		#endregion Public Abstract Properties
	}
}
