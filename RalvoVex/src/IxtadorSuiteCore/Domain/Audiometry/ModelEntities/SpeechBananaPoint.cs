using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities
{
	/// <summary>
	/// Class that represents a single point on the Speech Banana Plot
	/// </summary>
	public class SpeechBananaPoint : Point, ISpeechBananaPoint, ISerializable
	{
		#region Constants

		/// <summary>
		/// Moniker of SpeechBananaPoint
		/// </summary>
		public const string Moniker = "SpeechBananaPoint";

		#endregion Constants

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public SpeechBananaPoint(Hertz frequency, Decibel intensity) : base(frequency, intensity)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		public SpeechBananaPoint(IObjectSource objectSource) : base(objectSource)
		{ }

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Serialize to save this object
		/// </summary>
		public override void Serialize(ISerializer serializer)
		{
			// A null serializer writes nothing and raises no error.
			if (serializer == null) return;
			base.Serialize(serializer);
			// Set after the base call so this type's moniker is the stored name, even if the base
			// class assigns its own.
			serializer.Name = Moniker;
		}

		#endregion Public Methods
	}
}
