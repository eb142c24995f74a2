/*
 * Holds a single screening answer, a frequency and a response text, as two change-tracked
 * properties from one PropertyFactory. The constructors seed both values through CtorHelper from
 * nothing, from another instance, or from an object source whose version is checked. Serialize
 * writes them followed by the name and version, and IsChanged, ResetIsChanged and Dispose delegate
 * to the factory.
 */
using System;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    public class AmtasScreeningData : IScreeningData
    {
        public const string Moniker = "AmtasScreeningData";

        public const string VersionValue = "1.0";

        /// <summary>
        /// Both public properties go through their Property fields, which stay null until
        /// CtorHelper has run.
        /// </summary>
        public int Frequency
		{
            get { return frequencyProperty.Value; }
            set { frequencyProperty.Value = value; }
        }

        public string Response
        {
            get { return responseProperty.Value; }
            set { responseProperty.Value = value; }
        }

        /// <summary>
        /// The chooser has no source instance, so DelegateValueChooser decides the starting values.
        /// </summary>
        public AmtasScreeningData()
		{
			CtorHelper(new DelegateValueChooser<AmtasScreeningData>(null));
		}

        public AmtasScreeningData(AmtasScreeningData other)
		{
			CtorHelper(new DelegateValueChooser<AmtasScreeningData>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }
		
		/// <summary>
		/// objectSource is null-checked, then its version is verified before either property is
		/// created.
		/// </summary>
		public AmtasScreeningData(IObjectSource objectSource)
		{
			CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }
		
        /// <summary>
        /// The factory has to exist before CreateProperty assigns each field through out; each
        /// selector names the value the chooser takes from its source.
        /// </summary>
        private void CtorHelper(IValueChooser<AmtasScreeningData> initialValueChooser)
        {
			propertyFactory = new PropertyFactory<AmtasScreeningData>();

            propertyFactory.CreateProperty(FrequencyPropertyName, out frequencyProperty, initialValueChooser.Choose((AmtasScreeningData x) => x.Frequency));
            propertyFactory.CreateProperty(ResponsePropertyName, out responseProperty, initialValueChooser.Choose((AmtasScreeningData x) => x.Response));
        }
		
	/// <summary>
	/// An exact, ordinal match with 1.0 is required; any other stored version throws
	/// FrameworkException.
	/// </summary>
	private static IValueChooser<AmtasScreeningData> CreateValueChooser(IObjectSource objectSource)
	{
		var versionValueActual = SerializableUtil.ReadVersion(objectSource);
		if (versionValueActual != VersionValue)
		{
			throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
		}

		return new DeserializerValueChooser<AmtasScreeningData>(objectSource);
	}
		
        public bool IsChanged() => propertyFactory.IsChanged();

        public void ResetIsChanged() => propertyFactory.ResetIsChanged();

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<AmtasScreeningData, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// A null serializer is ignored. The properties are written first, then Name is set and the
        /// version is written.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
			if (serializer is null)
			{
                return;
            }
			
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

    	/// <summary>
    	/// Static initializers run before any constructor, so these names exist when CtorHelper
    	/// registers the properties.
    	/// </summary>
    	public static readonly string FrequencyPropertyName = GetPropertyName((AmtasScreeningData x) => x.Frequency);
	
    	public static readonly string ResponsePropertyName = GetPropertyName((AmtasScreeningData x) => x.Response);
	
        private Property<int> frequencyProperty;

        private Property<string> responseProperty;

        /// <summary>
        /// Owns both properties; Dispose releases it.
        /// </summary>
        private PropertyFactory<AmtasScreeningData> propertyFactory;

		#region IDisposable Support
		
		public void Dispose() => propertyFactory.Dispose();

		#endregion
    }
}
