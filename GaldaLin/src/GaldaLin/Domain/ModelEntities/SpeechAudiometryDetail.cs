using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    /// <summary>
    /// This object represents data associated with a speech audiometry measurement.
    /// Instances of this object are most likely
    /// stored in the measurements area of the <see cref="Audiogram"/>. <p/>
    /// Any throws of type <see cref="FrameworkException"/> indicate a defect in the implementation
    /// of this class or its supporting class libraries. These should never be thrown to the user interface
    /// and instead should be logged for later diagnostic purposes. <p/>
    /// Any throws of type <see cref="ArgumentException"/> indicate an misuse of this class or its supporting class libraries.
    /// These should never be thrown to the user interface and instead should be logged for later diagnostic purposes. 
    /// </summary>
    [Obsolete("SpeechAudiometryDetail has been deprecated. Please investigate the use of SpeechMeasure instead.")]
    public class SpeechAudiometryDetail : NotifyPropertyChanged, ISpeechAudiometryDetail, IChanged, ISerializable
    {
        public const string Moniker = "SpeechAudiometryDetail";

        #region Constructors

        /// <summary>
        /// This is the version Serialize writes and CreateValueChooser accepts unconverted.
        /// Changing it makes data saved under "1.1" fall through to the exception, unless a
        /// converter for it is added.
        /// </summary>
        private const string VersionValue = "1.1";

        private PropertyFactory<SpeechAudiometryDetail> propertyFactory;
        private Property<Ear> earProperty;
        private Property<Decibel> mclProperty;
        private Property<Percent> speechDiscriminationProperty;
        private Property<Decibel> speechDiscriminationLevelProperty;
        private Property<Decibel> srtProperty;
        private Property<Decibel> uclProperty;

        /// <summary>
        /// Only Ear is given a value, the enumeration's default. The other five properties start as
        /// the Initializer's defaults, so a new detail counts as empty.
        /// </summary>
        public SpeechAudiometryDetail() : this(new Initializer {Ear = Enumeration<Ear>.DefaultValue})
        {
        }

        public SpeechAudiometryDetail(ISpeechAudiometryDetail other)
        {
            // This copies all six values from other. A null other throws before anything is
            // created.
            CtorHelper(new DelegateValueChooser<ISpeechAudiometryDetail>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        /// <summary>
        /// Provide the capability to create a speech audiometry detail from a serialized object source.
        /// This constructor has a potential side affect if your object source is in an unknown form.
        /// If your <see cref="IObjectSource"/> has an unsupported version then a <see cref="FrameworkException"/> will be thrown.
        /// </summary>
        /// <param name="objectSource">This object source can be in any supported version</param>
        public SpeechAudiometryDetail(IObjectSource objectSource)
        {
            // A null source throws before the version is read.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        private static DeserializerValueChooser<ISpeechAudiometryDetail> CreateValueChooser(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource);
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<ISpeechAudiometryDetail>(objectSource);
            }
            // An explicit "1.0", or a missing version, marks data in the older format, which stored
            // the three decibel levels under different names. That data is read through the
            // converter below instead of being rejected.
            if (version == null || version == "1.0")
            {
                return new Version10ToVersion11(objectSource);
            }
            // Any other version throws, including versions newer than VersionValue. Loading needs
            // a matching converter.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.SpeechAudiometeryDetailsPhrase);
        }

        private class Version10ToVersion11 : DeserializerValueChooser<ISpeechAudiometryDetail>
        {
	        // read from old names
	        private static readonly IDictionary<string, string> newNameToOldNameDictionay = new Dictionary<string, string>
	        {
		        {MclPropertyName, OldMclPropertyName},
		        {SrtPropertyName, OldSrtPropertyName},
		        {UclPropertyName, OldUclPropertyName}
	        };

	        private const string OldVersion = "1.0";
            private const string OldMclPropertyName = "mcl";
            private const string OldSrtPropertyName = "srt";
            private const string OldUclPropertyName = "ucl";

            public Version10ToVersion11(IObjectSource objectSource) : base(objectSource, newNameToOldNameDictionay)
            {
                ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));
                var version = SerializableUtil.ReadVersion(objectSource);
                // The converter accepts only a missing version or "1.0". Anything else throws, so
                // it cannot misread data from another format.
                if (version != null && version != OldVersion)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.SpeechAudiometeryDetailsPhrase);
                }
            }
        }

        public class Initializer: ISpeechAudiometryDetail
        {
            public Decibel Mcl { get; set; }
            public Decibel Ucl { get; set; }
            public Decibel Srt { get; set; }
            public Percent SpeechDiscrimination { get; set; }
            public Decibel SpeechDiscriminationLevel { get; set; }
            public Ear Ear { get; set; }
        }

        public void CtorHelper(IValueChooser<ISpeechAudiometryDetail> initialValueChooser)
        {
            // The factory must exist before any property is created. Each property reports its
            // changes through OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<SpeechAudiometryDetail>(OnPropertyChangedEvent);
            // Each initial value comes from the chooser. That is a copied object, an Initializer,
            // or saved data, possibly under older names.
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, initialValueChooser.Choose(x => x.Ear));
            propertyFactory.CreateProperty(MclPropertyName, out mclProperty, initialValueChooser.Choose(x => x.Mcl));
            propertyFactory.CreateProperty(SpeechDiscriminationPropertyName, out speechDiscriminationProperty, initialValueChooser.Choose(x => x.SpeechDiscrimination));
            propertyFactory.CreateProperty(SpeechDiscriminationLevelPropertyName, out speechDiscriminationLevelProperty, initialValueChooser.Choose(x => x.SpeechDiscriminationLevel));
            propertyFactory.CreateProperty(SrtPropertyName, out srtProperty, initialValueChooser.Choose(x => x.Srt));
            propertyFactory.CreateProperty(UclPropertyName, out uclProperty, initialValueChooser.Choose(x => x.Ucl));
        }

        #endregion

        #region Data Members

        /// <summary>
        /// These names are the keys for the saved values and for change tracking. Renaming a
        /// property changes its key, so earlier saved data would no longer be found under it.
        /// </summary>
        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);
        public static readonly string MclPropertyName = GetPropertyName(x => x.Mcl);
        public static readonly string SpeechDiscriminationPropertyName = GetPropertyName(x => x.SpeechDiscrimination);
        public static readonly string SpeechDiscriminationLevelPropertyName = GetPropertyName(x => x.SpeechDiscriminationLevel);
        public static readonly string SrtPropertyName = GetPropertyName(x => x.Srt);
        public static readonly string UclPropertyName = GetPropertyName(x => x.Ucl);

        #endregion

        #region Properties

        public Decibel Mcl
        {
            get => mclProperty.Value;
            set => mclProperty.Value = value;
        }

        public Decibel Ucl
        {
            get => uclProperty.Value;
            set => uclProperty.Value = value;
        }

        public Decibel Srt
        {
            get => srtProperty.Value;
            set => srtProperty.Value = value;
        }

        public Ear Ear
        {
            get => earProperty.Value;
            set => earProperty.Value = value;
        }

        public Percent SpeechDiscrimination
        {
            get => speechDiscriminationProperty.Value;
            set => speechDiscriminationProperty.Value = value;
        }

        public Decibel SpeechDiscriminationLevel
        {
            get => speechDiscriminationLevelProperty.Value;
            set => speechDiscriminationLevelProperty.Value = value;
        }

        #endregion

        #region ISerializable Members

        public void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and does not throw.
            if (serializer == null)
            {
                return;
            }

            // The properties are written first, then the moniker and the version. The version
            // written here is what CreateValueChooser checks when loading.
            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        #endregion

        #region Helpers

        private static string GetPropertyName(Expression<Func<SpeechAudiometryDetail, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region Equality Members

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            // Two details are equal only when the base comparison holds and every property value
            // matches through the factory.
            return obj is SpeechAudiometryDetail detail && base.Equals(obj) && propertyFactory.Equals(detail.propertyFactory);
        }

        public override string ToString()
        {
            return $"{base.ToString()}, {propertyFactory}";
        }

        #endregion

        /// <summary>
        /// This reports true once any property has been changed since creation or since the last
        /// ResetIsChanged.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        public bool IsEmpty()
        {
            // Ear is left out because it always has a value. A detail with only an ear chosen
            // still counts as empty.
            return mclProperty.Value == null
                && uclProperty.Value == null
                && srtProperty.Value == null
                && speechDiscriminationProperty.Value == null
                && speechDiscriminationLevelProperty.Value == null;
        }
    }
}
