/*
 * Defines a reflex decay tympanometry test that adds a fifty-percent decay time to the inherited
 * reflex data and keeps a selected trace and amplitude derived from the trace list. Each
 * constructor picks where the starting values come from (nothing, another instance, or a
 * deserialization source) and passes that chooser to one shared helper. After construction, any
 * change to the traces re-derives the selected trace and amplitude. Serialization, equality,
 * hashing, snapshots and disposal call the base class first and then the property factory held in
 * the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using NLog;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
	public class DecayTympanometry : ReflexTympanometry, IReflexDecayTympanometry
	{
		#region Data Members

		public const string Moniker = "ReflexDecayTympanometry";

		/// <summary>
		/// Written by Serialize next to the moniker.
		/// </summary>
		private const string VersionValue = "1.1";

		public static readonly string FiftyPercentDecayTimePropertyName = GetPropertyName(x => x.FiftyPercentDecayTime);

		/// <summary>
		/// Serialize, Equals, GetHashCode, CreateStateSnapshot and Dispose all use this factory.
		/// </summary>
		private PropertyFactory<DecayTympanometry> propertyFactory;
		private Property<Millisecond> fiftyPercentDecayTimeProperty;
		private Property<Trace> selectedTraceProperty;
		private Property<double?> selectedAmplitudeProperty;

		#endregion

		#region Constructors

		public DecayTympanometry()
		{
			// A null source means the property starts with whatever the chooser returns when it
			// has no source.
			CtorHelper(new DelegateValueChooser<IReflexDecayTympanometry>(null));
		}

		public DecayTympanometry(DecayTympanometry other)
			: base(other)
		{
			CtorHelper(new DelegateValueChooser<IReflexDecayTympanometry>(other.VerifyMandatoryArgument("other")));
		}

		public DecayTympanometry(IObjectSource objectSource)
			: base(objectSource)
		{
			CtorHelper(new DeserializerValueChooser<IReflexDecayTympanometry>(objectSource.VerifyMandatoryArgument("objectSource")));
		}

		/// <summary>
		/// Runs after the base constructor, so the inherited Traces and AdmittanceStatus are
		/// already set. The selected trace is computed before the selected amplitude because the
		/// amplitude is read from that trace.
		/// </summary>
		private void CtorHelper(IValueChooser<IReflexDecayTympanometry> initialTympanometryValueChooser)
		{
			this.propertyFactory = new PropertyFactory<DecayTympanometry>(this.OnPropertyChangedEvent);

			this.propertyFactory.CreateProperty(FiftyPercentDecayTimePropertyName, out fiftyPercentDecayTimeProperty, initialTympanometryValueChooser.Choose(x => x.FiftyPercentDecayTime));

			var initialSelectedTrace = FindSelectedTrace(initialTympanometryValueChooser.Choose(x => x.Traces)(TracesPropertyName));

			var propertyFactory = new PropertyFactory<DecayTympanometry>(this.OnPropertyChangedEvent);

			propertyFactory.CreateProperty(SelectedTracePropertyName, out selectedTraceProperty, initialSelectedTrace);

			propertyFactory.CreateProperty(SelectedAmplitudePropertyName, out selectedAmplitudeProperty, FindSelectedAmplitude(initialSelectedTrace));

            // A status that was copied or deserialized is kept. The default Y is applied only when
            // the base left it null.
            if (AdmittanceStatus == null)
            {
                AdmittanceStatus = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus.Y;
            }

			// Subscribed last, so the initial assignments above do not trigger a re-derive.
			this.MyPropertyChanged += this.OnMyPropertyChanged;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Always false, whatever the property values are.
		/// </summary>
		public override bool IsEmpty
		{
			get { return false; }
		}

		public Millisecond FiftyPercentDecayTime
		{
			get { return fiftyPercentDecayTimeProperty.Value; }
			set { this.fiftyPercentDecayTimeProperty.Value = value; }
		}

		public override Trace SelectedTrace
		{
			get { return this.selectedTraceProperty.Value; }
			protected set { this.selectedTraceProperty.Value = value; }
		}

		public override double? SelectedAmplitude
		{
			get { return this.selectedAmplitudeProperty.Value; }
			protected set { this.selectedAmplitudeProperty.Value = value; }
		}

		public override string TestDescription
		{
			get { return string.Format(Resources.ReflexDecayTestDescriptionPhrase, ProbeTone); }
		}

		/// <summary>
		/// Each read returns a new comparer instance.
		/// </summary>
		public static IComparer<DecayTympanometry> EntityIdComparer
		{
			get { return new ReflexComparer<DecayTympanometry>(); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Only a change to Traces matters here. The trace is assigned before the amplitude, so a
		/// listener notified of the amplitude change sees the matching trace.
		/// </summary>
		private void OnMyPropertyChanged(string propertyName)
		{
			if (TracesPropertyName == propertyName)
			{
				var newTrace = FindSelectedTrace(Traces);
				var newAmplitude = FindSelectedAmplitude(newTrace);

				this.selectedTraceProperty.Value = newTrace;
				this.selectedAmplitudeProperty.Value = newAmplitude;
			}
		}

		/// <summary>
		/// Takes the first trace. An empty sequence gives null.
		/// </summary>
		private static Trace FindSelectedTrace(IEnumerable<Trace> traces)
		{
			return traces.ElementAtOrDefault(0);
		}

		private static double? FindSelectedAmplitude(ITrace selectedTrace)
		{
			// With no trace, the amplitude is null rather than zero.
			return selectedTrace != null ? selectedTrace.Amplitude : new double?();
		}

		public override bool IsSameKind(IKind other)
		{
			// Both checks must pass, so another reflex subtype is never the same kind, even when
			// the base check would accept it.
			return other is DecayTympanometry && base.IsSameKind(other);
		}

		private static string GetPropertyName(Expression<Func<DecayTympanometry, object>> propertyExpression)
		{
			return propertyExpression.GetPropertyName();
		}

		public override ITest Clone()
		{
			return new DecayTympanometry(this);
		}

		public override void Serialize(ISerializer serializer)
		{
			// A null serializer writes nothing and does not throw.
			if (serializer == null)
			{
				return;
			}

			base.Serialize(serializer);

			propertyFactory.Serialize(serializer);

			serializer.Name = Moniker;

			serializer.WriteVersion(VersionValue);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			var other = obj as DecayTympanometry;

			// The reference check short-circuits self-comparison. Otherwise the object must be
			// this type and must match on both the base state and the factory.
			return other != null && base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory);
		}

		public override string ToString()
		{
			var type = typeof(DecayTympanometry);

			return string.Format("{0}: Entity Id = {1}", type.Name, EntityId);
		}

		public override string CreateStateSnapshot()
		{
			return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
		}

		public override int GetHashCode()
		{
			// Combines the same two parts that Equals compares, so equal objects get equal hash
			// codes.
			return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory);
		}

		public override void Dispose()
		{
			base.Dispose();

			// The base is disposed before this class's factory.
			this.propertyFactory.Dispose();
		}

		#endregion
	}
}
