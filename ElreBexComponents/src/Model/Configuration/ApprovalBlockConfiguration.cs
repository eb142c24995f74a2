/*
 * Holds the settings for an approval block: a set of block options and a horizontal alignment.
 * Each setting is kept in a framework property, so changes raise property-changed notifications
 * and the values can be serialized and change-tracked. All three constructors feed one CtorHelper
 * through a value chooser. That chooser is either a delegate over an in-memory Initializer
 * (defaults or a copy) or a deserializer over an object source. CtorHelper creates the properties,
 * replaces missing values with defaults, and builds the configuration items that edit the two
 * settings.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.ElreBex.Properties;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class ApprovalBlockConfiguration : Configuration, IComponentConfiguration, ICustomSerializable
    {
        #region Constants and Fields

        public const string Moniker = "ApprovalBlockConfiguration";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Property names are derived from lambdas over this class and computed once per type; they
        /// are the names under which the factory registers each property.
        /// </summary>
        private static readonly string ApprovalBlockOptionsPropertyName =
            GetPropertyName(x => x.ApprovalBlockOptions);

        public static readonly string HorizontalAlignmentPropertyName =
            GetPropertyName(x => x.HorizontalAlignment);

        /// <summary>
        /// Created in CtorHelper with OnPropertyChangedEvent as its callback; it holds both
        /// properties and drives their serialization and change flags.
        /// </summary>
        private PropertyFactory<ApprovalBlockConfiguration> propertyFactory;
        private Property<ApprovalBlockOptions> approvalBlockOptionsProperty;
        private Property<HAlignment> horizontalAlignmentProperty;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Defaults: a fresh ApprovalBlockOptions and left alignment.
        /// </summary>
        public ApprovalBlockConfiguration()
        {
            var initializer = new Initializer
                              {
                                  ApprovalBlockOptions = new ApprovalBlockOptions(),
                                  HorizontalAlignment  = HAlignment.Left
                              };
            CtorHelper(new DelegateValueChooser<IApprovalBlockConfiguration>(initializer));
        }

        /// <summary>
        /// The options are rebuilt through ApprovalBlockOptions' copy constructor, so the copy gets
        /// its own options object; the alignment value is taken over as is.
        /// </summary>
        public ApprovalBlockConfiguration(ApprovalBlockConfiguration other)
        {
            var initializer = new Initializer
                              {
                                  ApprovalBlockOptions = new ApprovalBlockOptions(other.ApprovalBlockOptions),
                                  HorizontalAlignment  = other.HorizontalAlignment
                              };
            CtorHelper(new DelegateValueChooser<IApprovalBlockConfiguration>(initializer));
        }

        /// <summary>
        /// Reads both values from a serialized source; any value that comes back null is filled in
        /// by CtorHelper.
        /// </summary>
        public ApprovalBlockConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IApprovalBlockConfiguration>(objectSource));
        }

        /// <summary>
        /// The factory must exist before CreateProperty is called. The configuration items are
        /// built last because the options item is given ApprovalBlockOptions, which is only
        /// guaranteed non-null after the fallback steps.
        /// </summary>
        private void CtorHelper(IValueChooser<IApprovalBlockConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<ApprovalBlockConfiguration>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(ApprovalBlockOptionsPropertyName, out approvalBlockOptionsProperty,
                                           initialValueChooser.ChooseSerializable(x => x.ApprovalBlockOptions));

            propertyFactory.CreateProperty(HorizontalAlignmentPropertyName, out horizontalAlignmentProperty,
                                           initialValueChooser.Choose(x => x.HorizontalAlignment));

            // A deserialized source may yield no value, so fall back to the same defaults the
            // parameterless constructor uses.
            if (approvalBlockOptionsProperty.Value == null)
            {
                approvalBlockOptionsProperty.Value = new ApprovalBlockOptions();
            }

            if (horizontalAlignmentProperty.Value == null)
            {
                horizontalAlignmentProperty.Value = HAlignment.Left;
            }

            Header = Resources.ApprovalBlockPhrase;

            var alignmentMapper = new Mapper<HAlignment, string>(HAlignment.HAlignmentTuples);

            // Two editors: one for the options object itself, and one that maps HAlignment values
            // to strings through HAlignment.HAlignmentTuples.
            ConfigurationItems = new List<IConfigurationItem>
                                 {
                                     new OptionsConfigurationItem<ApprovalBlockConfiguration, ApprovalBlockOptions>(
                                         this, ApprovalBlockOptions, Resources.pprovalBlockOptionsPhrase,
                                         Resources.pprovalBlockOptionsPhrase),
                                     new EnumerationConfigurationItem<ApprovalBlockConfiguration, HAlignment>(
                                         this, x => x.HorizontalAlignment,
                                         Resources.HorizontalAlignmentPhrase,
                                         Resources.HorizontalAlignmentToolTip, alignmentMapper)
                                 };
        }

        #endregion

        #region IComponentConfiguration Members

        public List<IConfigurationItem> ConfigurationItems
        {
            get;
            private set;
        }

        public string Header
        {
            get;
            private set;
        }

        #endregion

        public ApprovalBlockOptions ApprovalBlockOptions
        {
            get { return approvalBlockOptionsProperty.Value; }
            set { approvalBlockOptionsProperty.Value = value; }
        }

        public HAlignment HorizontalAlignment
        {
            get { return horizontalAlignmentProperty.Value; }
            set { horizontalAlignmentProperty.Value = value; }
        }

        #region ICustomSerializable Members

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region IChanged Members

        /// <summary>
        /// Reports a change when either of the two properties reports one.
        /// </summary>
        public bool IsChanged()
        {
            return approvalBlockOptionsProperty.IsChanged() || horizontalAlignmentProperty.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        #endregion

        /// <summary>
        /// Disposes the factory first, then each configuration item, then empties the list.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();

            ConfigurationItems.ForEach(o => o.Dispose());
            ConfigurationItems?.Clear();
        }

        #region Privates

        /// <summary>
        /// Wraps TypeUtil.GetPropertyName with the expression type fixed to this class, so the
        /// static name fields above can be written as short lambdas.
        /// </summary>
        private static string GetPropertyName(
            Expression<Func<ApprovalBlockConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region Nested type: Initializer

        /// <summary>
        /// In-memory source for DelegateValueChooser, carrying the values supplied by the
        /// parameterless and copy constructors.
        /// </summary>
        private class Initializer : IApprovalBlockConfiguration
        {
            public ApprovalBlockOptions ApprovalBlockOptions
            {
                get;
                set;
            }

            public HAlignment HorizontalAlignment
            {
                get;
                set;
            }
        }

        #endregion
    }
}
