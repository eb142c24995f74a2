/*
 * Holds four Option values for an approval block (examiner name, examiner license, sign-off and
 * date), each kept in a framework property for serialization and change tracking. Every public
 * constructor chains to the private one with a value chooser: defaults, a copy of another
 * instance, or a deserializer. The private constructor creates the four properties, then
 * CtorHelper fills any missing option and applies display labels. Only after that is the list
 * behind Options built. Serialize writes the moniker and version 1.1 ahead of the property values.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Properties;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class ApprovalBlockOptions : OptionsBase, IApprovalBlockOptions, ISerializable, IChanged
    {
        #region Constants and Fields

        private const string VersionValue = "1.1";
        public const string Moniker = "ApprovalBlockOptions";

        /// <summary>
        /// Each name is used both to register its property with the factory and as the name given
        /// to a default Option for that property.
        /// </summary>
        public static readonly string ExaminerNamePropertyName = GetPropertyName(x => x.ExaminerName);
        public static readonly string ExaminerLicensePropertyName = GetPropertyName(x => x.ExaminerLicense);
        public static readonly string SignoffPropertyName = GetPropertyName(x => x.Signoff);
        public static readonly string DatePropertyName = GetPropertyName(x => x.Date);

        /// <summary>
        /// Constructed without a change callback, unlike the factory in ApprovalBlockConfiguration.
        /// </summary>
        private readonly PropertyFactory<Option> propertyFactory;

        private readonly Property<Option> examinerProperty;
        private readonly Property<Option> examinerLicenseProperty;
        private readonly Property<Option> signoffProperty;
        private readonly Property<Option> dateProperty;

        /// <summary>
        /// Holds the four Option instances present at the end of construction; assigning a new
        /// Option through a setter later does not replace the entry here.
        /// </summary>
        private readonly List<Option> options;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Defaults: all four options are built with true and named after their properties.
        /// </summary>
        public ApprovalBlockOptions()
            : this(new DelegateValueChooser<IApprovalBlockOptions>(
                new Initializer
                {
                    ExaminerName    = new Option(true, ExaminerNamePropertyName),
                    ExaminerLicense = new Option(true, ExaminerLicensePropertyName),
                    Signoff         = new Option(true, SignoffPropertyName),
                    Date            = new Option(true, DatePropertyName)
                }))
        {
        }

        /// <summary>
        /// Each option of other is rebuilt through Option's copy constructor, so the two instances
        /// hold distinct Option objects.
        /// </summary>
        public ApprovalBlockOptions(ApprovalBlockOptions other)
            : this(new DelegateValueChooser<IApprovalBlockOptions>(
                new Initializer
                {
                    ExaminerName    = new Option(other.ExaminerName),
                    ExaminerLicense = new Option(other.ExaminerLicense),
                    Signoff         = new Option(other.Signoff),
                    Date            = new Option(other.Date)
                }))
        {
        }

        /// <summary>
        /// Reads the four options from a serialized source; any that come back null are replaced in
        /// CheckMissingOptions.
        /// </summary>
        public ApprovalBlockOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IApprovalBlockOptions>(objectSource))
        {
        }

        /// <summary>
        /// Order matters: the properties must exist before CtorHelper touches them, and the list
        /// must be built after CheckMissingOptions so it never holds a null entry.
        /// </summary>
        private ApprovalBlockOptions(IValueChooser<IApprovalBlockOptions> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<Option>();
            propertyFactory.CreateProperty(ExaminerNamePropertyName, out examinerProperty,
                                           initialValueChooser.
                                               ChooseSerializable(x => x.ExaminerName,
                                                                  TypeUtil.GetType(() => ExaminerName)));

            propertyFactory.CreateProperty(ExaminerLicensePropertyName, out examinerLicenseProperty,
                                           initialValueChooser.
                                               ChooseSerializable(x => x.ExaminerLicense,
                                                                  TypeUtil.GetType(() => ExaminerLicense)));

            propertyFactory.CreateProperty(SignoffPropertyName, out signoffProperty,
                                           initialValueChooser.ChooseSerializable(x => x.Signoff,
                                                                                  TypeUtil.GetType(() => Signoff)));

            propertyFactory.CreateProperty(DatePropertyName, out dateProperty,
                                           initialValueChooser.
                                               ChooseSerializable(x => x.Date, TypeUtil.GetType(() => Date)));

            CtorHelper();

            options = new List<Option>
                      {
                          ExaminerName,
                          ExaminerLicense,
                          Signoff,
                          Date
                      };
        }

        /// <summary>
        /// Gaps are filled first because SetOptionLabels dereferences every property value and
        /// would throw on a null one.
        /// </summary>
        private void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
        }

        #endregion

        #region IApprovalBlockOptions Members

        public Option ExaminerName
        {
            get { return examinerProperty.Value; }
            set { examinerProperty.Value = value; }
        }

        public Option ExaminerLicense
        {
            get { return examinerLicenseProperty.Value; }
            set { examinerLicenseProperty.Value = value; }
        }

        public Option Signoff
        {
            get { return signoffProperty.Value; }
            set { signoffProperty.Value = value; }
        }

        public Option Date
        {
            get { return dateProperty.Value; }
            set { dateProperty.Value = value; }
        }

        #endregion

        #region ISerializable Members

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region IChanged Members

        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        #endregion

        #region ISubChanged<Option> Members

        /// <summary>
        /// Returns the list built at construction: four entries in the order examiner name,
        /// license, sign-off and date, until Dispose clears it.
        /// </summary>
        public override IEnumerable<Option> Options
        {
            get { return options; }
        }

        #endregion

        /// <summary>
        /// Base cleanup runs first, then the factory; the list is emptied last, so Options yields
        /// nothing afterwards.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();

            options.Clear();
        }

        #region Privates

        private static string GetPropertyName(Expression<Func<ApprovalBlockOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Examiner and license labels come from the configurable field labels, and the other two
        /// come from fixed resource phrases. Each option's change flag is reset right after
        /// labelling, so applying a label during construction does not leave the option reported as
        /// changed.
        /// </summary>
        protected override void SetOptionLabels()
        {
            examinerProperty.Value.Label = ConfigurableFieldLabels.Instance.
                GetFieldLabel(FieldNames.Examiner).
                Label;
            examinerProperty.Value.ResetIsChanged();

            examinerLicenseProperty.Value.Label = ConfigurableFieldLabels.Instance.
                GetFieldLabel(FieldNames.LicenseNumber).
                Label;
            examinerLicenseProperty.Value.ResetIsChanged();

            signoffProperty.Value.Label = Resources.SignedByPhrase;
            signoffProperty.Value.ResetIsChanged();

            dateProperty.Value.Label = Resources.SignedOnDatePhrase;
            dateProperty.Value.ResetIsChanged();
        }

        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Replaces each null option with a new one built with true and its property name, matching
        /// the parameterless defaults; non-null options are kept as they are.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (examinerProperty.Value == null)
            {
                examinerProperty.Value = new Option(true, ExaminerNamePropertyName);
            }

            if (examinerLicenseProperty.Value == null)
            {
                examinerLicenseProperty.Value = new Option(true, ExaminerLicensePropertyName);
            }

            if (signoffProperty.Value == null)
            {
                signoffProperty.Value = new Option(true, SignoffPropertyName);
            }

            if (dateProperty.Value == null)
            {
                dateProperty.Value = new Option(true, DatePropertyName);
            }
        }

        #endregion

        #region Nested type: Initializer

        /// <summary>
        /// Value holder read by DelegateValueChooser in the default and copy constructors.
        /// </summary>
        private class Initializer : IApprovalBlockOptions
        {
            public Option ExaminerName
            {
                get;
                set;
            }

            public Option ExaminerLicense
            {
                get;
                set;
            }

            public Option Signoff
            {
                get;
                set;
            }

            public Option Date
            {
                get;
                set;
            }
        }

        #endregion
    }
}
