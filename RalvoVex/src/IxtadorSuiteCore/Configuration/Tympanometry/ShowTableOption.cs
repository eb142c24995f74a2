/*
 * Holds one show-table Option in a property created by a PropertyFactory, which also does the
 * serialization and change tracking. The public constructors differ only in where the first value
 * comes from: a new enabled Option, a copy of another instance's ShowTable, or an object source
 * being read. All three pass a value chooser to the private constructor. That constructor creates
 * the property, then supplies a default if the value is missing, attaches resource label and
 * tooltip, and finally builds the Options list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry
{
    public class ShowTableOption : OptionsBase, IShowTableOption, ISerializable, IChanged
    {
        #region Private Constants

        private const string VersionValue = "1.0";
        /// <summary>
        /// Serialize writes this as the serializer name ahead of the version string.
        /// </summary>
        public const string Moniker = "ShowTableOption";        // Do NOT change this!!!!

        #endregion

        #region Public Fields

        /// <summary>
        /// Taken from the ShowTable expression; it keys the stored property and names the default
        /// Option.
        /// </summary>
        public static readonly string ShowGraphPropertyName = GetPropertyName(p => p.ShowTable);

        #endregion

        #region Private Fields

        private readonly PropertyFactory<Option> propertyFactory;
        private readonly Property<Option> showGraphProperty;
        private readonly List<Option> options;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Starts with the option enabled (true).
        /// </summary>
        public ShowTableOption() 
            : this(
                new DelegateValueChooser<IShowTableOption>(
                    new Initializer
                        {
                            ShowTable = new Option(true, ShowGraphPropertyName)
                        }))
        {
        }

        /// <summary>
        /// Wraps a new Option built from other.ShowTable, so other must not be null.
        /// </summary>
        public ShowTableOption(IShowTableOption other)
            : this(
                new DelegateValueChooser<IShowTableOption>(
                    new Initializer
                        {
                            ShowTable = new Option(other.ShowTable)
                        }))
        {

        }

        /// <summary>
        /// The value is read through the deserializer chooser and may come back null, which
        /// CheckMissingOptions then replaces.
        /// </summary>
        public ShowTableOption(IObjectSource objectSource)
            : this(
                new DeserializerValueChooser<IShowTableOption>(
                    objectSource))
        {
        }

        private ShowTableOption(IValueChooser<IShowTableOption> valueChooser)
        {
            propertyFactory = new PropertyFactory<Option>();

            propertyFactory.CreateProperty(
                ShowGraphPropertyName,
                out showGraphProperty,
                valueChooser.ChooseSerializable(p => p.ShowTable, TypeUtil.GetType(() => ShowTable)));

            // must be called after properties are set
            CtorHelper();

            // Built after CtorHelper so the list holds the Option as it stands after any default
            // was put in.
            options = new List<Option>
                          {
                              ShowTable
                          };
        }

        private void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
            SetOptionTooltips();
        }

        #endregion

        #region Public Properties

        public Option ShowTable
        {
            get { return showGraphProperty.Value; }
            set { showGraphProperty.Value = value; }
        }

        public override IEnumerable<Option> Options
        {
            get { return options; }
        }

        #endregion

        #region Private Methods

        private static string GetPropertyName(Expression<Func<ShowTableOption, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region Protected Methods

        protected override void SetOptionLabels()
        {
            showGraphProperty.Value.Label = Resources.ShowTablePhrase;
        }

        protected override void SetOptionTooltips()
        {
            showGraphProperty.Value.ToolTip = Resources.ShowTableToolTip;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A null value becomes an enabled Option named after the property, so the label and
        /// tooltip setters that follow have an object to write to.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (showGraphProperty.Value == null)
            {
                showGraphProperty.Value = new Option(true, ShowGraphPropertyName);
            }
        }

        /// <summary>
        /// Writes the name, then the version, then the property values through the factory.
        /// </summary>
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

        /// <summary>
        /// The base is disposed first, then the factory, then the list is emptied.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();
            options.Clear();
        }

        #endregion

        #region Private Types

        /// <summary>
        /// Carries only the starting value handed to DelegateValueChooser.
        /// </summary>
        private class Initializer : IShowTableOption
        {
            public Option ShowTable { get; set; }
        }

        #endregion

    }
}
