/*
 * Defines the page numbering formats as an enumeration-style class, plus a configuration object
 * that stores the chosen format and exposes it for editing. PageNumberFormat creates its two
 * instances in a static constructor, together with a table pairing each instance with its moniker
 * and a default value. Every constructor of PageNumberConfiguration passes a value chooser into
 * CtorHelper. CtorHelper creates the single factory-backed format property, falls back to
 * PageAndTotalPages when the chooser yields null, and builds the header and one editable
 * configuration item through a mapper over the moniker table. Serialization, change tracking and
 * disposal go through the factory and the item list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.ElreBex.Properties;

namespace ValbeLia.ElreBex.Model.Configuration
{
    /// <summary>
    /// The private constructor limits instances to the two created in the static constructor.
    /// </summary>
    public class PageNumberFormat : Enumeration<PageNumberFormat>
    {
        #region  -  Properties  ----------------------------------------------------------------

        #region  -  Enumerations  --------------------------------------------------------------

        /// <summary>
        /// The numbering format enumerations.
        /// </summary>
        public static readonly PageNumberFormat PageNumber;
        public static readonly PageNumberFormat PageAndTotalPages;
        /// <summary>
        /// Pairs each format with its own moniker. PageNumberConfiguration turns this table into
        /// the Mapper given to its configuration item, so a new format must be added here to reach
        /// that mapper.
        /// </summary>
        public static readonly Tuple<PageNumberFormat, String>[] PageNumberFormatTuples;

        #endregion

        #endregion

        #region  -  Methods  -------------------------------------------------------------------

        /// <summary>
        /// The instances are built before the tuple array reads their Moniker, so this order must
        /// stay. DefaultValue is assigned last, to an instance that already exists.
        /// </summary>
        static PageNumberFormat()
        {
            PageNumber = new PageNumberFormat("PageNumber", Resources.PageNumberPhrase);
            PageAndTotalPages = new PageNumberFormat("PageAndTotalPages", Resources.PageNumberAndTotalPagesPhrase);

            PageNumberFormatTuples = new[]
                                     {
                                         new Tuple<PageNumberFormat, String>(PageNumber, PageNumber.Moniker),
                                         new Tuple<PageNumberFormat, String>(PageAndTotalPages, PageAndTotalPages.Moniker)
                                     };

            // DefaultValue is inherited from Enumeration. It agrees with the fallback that
            // PageNumberConfiguration.CtorHelper applies.
            DefaultValue = PageAndTotalPages;
        }

        private PageNumberFormat(String moniker, String phrase):base(moniker,phrase)
        {

        }

        #endregion
    }

    public class PageNumberConfiguration : Configuration, IComponentConfiguration, IPageNumberConfiguration
    {
        #region  -  Properties  ----------------------------------------------------------------

        public const String Moniker = "PageNumberConfiguration";
        public const String VersionValue = "1.0";

        /// <summary>
        /// Taken from a lambda, so the key follows any rename of the property. It is used as the
        /// property's name in the factory.
        /// </summary>
        private static readonly String PageNumberFormatPropertyName = GetPropertyName(x => x.PageNumberFormat);
        #endregion

        #region  -  Fields  --------------------------------------------------------------------

        /// <summary>
        /// Created in CtorHelper. Serialize, ResetIsChanged and Dispose all depend on it existing.
        /// </summary>
        private PropertyFactory<PageNumberConfiguration> propertyFactory;
        private Property<PageNumberFormat> pageNumberFormatProperty;
        #endregion

        #region  -  Methods  -------------------------------------------------------------------



        public PageNumberConfiguration()
        {
            // Uses the same default as PageNumberFormat.DefaultValue and the null fallback in
            // CtorHelper.
            Initializer initializer = new Initializer()
                {
                    PageNumberFormat = PageNumberFormat.PageAndTotalPages
                };
            CtorHelper(new DelegateValueChooser<IPageNumberConfiguration>(initializer));
        }

        public PageNumberConfiguration(PageNumberConfiguration other)
        {
            // Enumeration instances are shared, so the copy refers to the same format object as
            // other rather than to a duplicate. A null other throws here.
            Initializer initializer = new Initializer()
                {
                    PageNumberFormat = other.PageNumberFormat
                };
            CtorHelper(new DelegateValueChooser<IPageNumberConfiguration>(initializer));
        }

        /// <summary>
        /// Save this instance as a deserialized object 
        /// </summary>
        /// <param name="objectSource"></param>
        public PageNumberConfiguration(IObjectSource objectSource)
        {
            // The chooser reads the format from the object source. A null result is replaced in
            // CtorHelper.
            CtorHelper(new DeserializerValueChooser<IPageNumberConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<IPageNumberConfiguration> initialValueChooser)
        {
            // The factory is given the base class's OnPropertyChangedEvent, so a change to the
            // format is passed to that handler.
            propertyFactory = new PropertyFactory<PageNumberConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(PageNumberFormatPropertyName, out pageNumberFormatProperty, initialValueChooser.Choose(x => x.PageNumberFormat));
            // A null from the chooser becomes PageAndTotalPages, the same value the default
            // constructor uses.
            if (pageNumberFormatProperty.Value == null)
            {
                pageNumberFormatProperty.Value = PageNumberFormat.PageAndTotalPages;
            }

            // Built from PageNumberFormatTuples, so it covers exactly the formats listed in that
            // table, each tied to its moniker.
            var pageNumberFormatMapper = new Mapper<PageNumberFormat, String>(PageNumberFormat.PageNumberFormatTuples);

            #region  -  Configuration Items  ------------------------------------------------------

            // The header and items are set on every construction path, including deserialization,
            // so Dispose can rely on ConfigurationItems being non-null.
            Header = Resources.PageNumberPhrase;
            // The item receives a selector lambda together with the display phrase, tooltip and
            // mapper. It is created after the property exists, because it is bound to this
            // instance.
            var createFooterConfigurationItems = new List<IConfigurationItem>
                                                 {
                                                     new EnumerationConfigurationItem<PageNumberConfiguration, PageNumberFormat>(this, x => x.PageNumberFormat, Resources.PageNumberFormatPhrase, Resources.PageNumberFormatPhraseTooltip, pageNumberFormatMapper)
                                                 };

            ConfigurationItems = createFooterConfigurationItems;

            #endregion
        }

        /// <summary>
        /// Assigned only in CtorHelper. The private setter keeps outside code from replacing the
        /// list.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }
        public String Header { get; private set; }
        #endregion


        public PageNumberFormat PageNumberFormat
        {
            get => pageNumberFormatProperty.Value;
            set => pageNumberFormatProperty.Value = value;
        }

        /// <summary>
        /// A holder that implements IPageNumberConfiguration, so DelegateValueChooser can read the
        /// initial format through that interface.
        /// </summary>
        public class Initializer : IPageNumberConfiguration
        {
            public PageNumberFormat PageNumberFormat { get; set; }
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;            // All top-level data objects are given the name as their moniker
            // Writes version "1.0" ahead of the property values.
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Return true, when any entry is changed.
        /// </summary>
        public bool IsChanged()
        {
            // Asks the format property directly, which is the only property this factory holds.
            return (pageNumberFormatProperty.IsChanged());
        }

        /// <summary>
        /// Returns the results of the propertyExpression as a property name.
        /// </summary>
        /// <remarks>
        /// This method provides a quick, easy method to extract the propertyname from a lambda expression, without having to hard-code strings.
        /// IE - we can obtain the property name "TimeAtPeak" from the lambda expression "x = > x.TimeAtPeak
        /// </remarks>
        private static string GetPropertyName (Expression<Func<PageNumberConfiguration, object>> propertyExpression) => TypeUtil.GetPropertyName(propertyExpression);

        public void ResetIsChanged()
        {
            // Resets change tracking through the factory that owns the format property.
            propertyFactory.ResetIsChanged();
        }

        public void Dispose()
        {
            // The factory is disposed first, then each configuration item is disposed and the list
            // emptied. A repeated call therefore finds no items to dispose again.
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }
    }
}
