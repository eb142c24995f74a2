/*
 * Wraps a single Option that controls whether labels are shown, and exposes it through OptionsBase
 * with serialization and change tracking. The value lives in one Property from a PropertyFactory.
 * The public constructors choose the initial Option (a new one set to true, a copy of another
 * instance's, or a deserialized one), and all of them chain to the private constructor. That
 * constructor creates the property, fills in a missing Option, applies the localized label, and
 * only then captures the Option in the list returned by Options.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class ShowLabelsOptions : OptionsBase, IShowLabelsOptions, ISerializable, IChanged
    {
        #region Members

        /// <summary>
        /// Used as the property key and as the name of the default Option.
        /// </summary>
        public static readonly string ShowLabelsPropertyName = GetPropertyName(p => p.ShowLabels);

        private const string VersionValue = "1.0";
        public const string Moniker = "ShowLabelsOptions";
        /// <summary>
        /// Unlike the reflex table configuration's factory, this one is created without a change
        /// callback.
        /// </summary>
        private readonly PropertyFactory<Option> propertyFactory;
        private readonly Property<Option> showLabelsProperty;
        private readonly List<Option> options;
        #endregion

        #region Constructors

        private class Initializer : IShowLabelsOptions
        {
            public Option ShowLabels { get; set; }
        }

        public ShowLabelsOptions()
            :
                this(new DelegateValueChooser<IShowLabelsOptions>(new Initializer
                {
                    ShowLabels = new Option(true, ShowLabelsPropertyName)
                }))
        {
        }

        /// <summary>
        /// The Option copy constructor keeps the new instance from sharing the Option object with
        /// other.
        /// </summary>
        public ShowLabelsOptions(ShowLabelsOptions other)
            :
                this(new DelegateValueChooser<IShowLabelsOptions>(new Initializer
                {
                    ShowLabels = new Option(other.ShowLabels)
                }))
        {
        }

        public ShowLabelsOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IShowLabelsOptions>(objectSource))
        {
        }

        private ShowLabelsOptions(IValueChooser<IShowLabelsOptions> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<Option>();
            // ChooseSerializable is given the property's type, obtained through TypeUtil.GetType,
            // in addition to the selector.
            propertyFactory
                .CreateProperty(ShowLabelsPropertyName, out showLabelsProperty,
                    initialValueChooser.ChooseSerializable(p => p.ShowLabels, TypeUtil.GetType(() => ShowLabels)));

            // CheckMissingOptions runs before SetOptionLabels because setting the label
            // dereferences the property value, which is null when the source supplied no Option.
            CtorHelper();
            // The list holds the Option present at construction and is not rebuilt when ShowLabels
            // is assigned later.
            options = new List<Option> {ShowLabels};
        }

        private void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
        }

        #endregion

        #region Properties

        public Option ShowLabels
        {
            get { return showLabelsProperty.Value; }
            set { showLabelsProperty.Value = value; }
        }

        #endregion

        #region Methods

        public override IEnumerable<Option> Options
        {
            get { return options; }
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        private static string GetPropertyName(
            Expression<Func<ShowLabelsOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<ShowLabelsOptions>(propertyExpression);
        }

        protected override void SetOptionLabels()
        {
            showLabelsProperty.Value.Label = Resources.ShowLabelsPhrase;
        }

        /// <summary>
        /// Left empty, so the option gets no tooltip here.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// A missing Option defaults to true, the same as the parameterless constructor.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (showLabelsProperty.Value == null)
            {
                showLabelsProperty.Value = new Option(true, ShowLabelsPropertyName);
            }
        }

        /// <summary>
        /// Base cleanup runs first, then the factory is disposed and the options list emptied.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            options.Clear();
        }

        #endregion
    }
}
