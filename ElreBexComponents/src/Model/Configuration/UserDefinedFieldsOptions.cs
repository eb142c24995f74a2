/*
 * Holds four user-defined field options, each an ordered option that starts enabled, and exposes
 * them as one ordered list. Construction goes through a value chooser, which holds defaults, a
 * copy of another instance or a deserializer. Its values seed four properties created by a
 * property factory. The constructor then fills any missing option with its default, applies labels
 * from the configured user-defined fields, and builds the list in Field1 to Field4 order. The
 * property factory is disposed together with this object.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class UserDefinedFieldsOptions : OrderedOptionsBase, IUserDefinedFieldsOptions
    {
        /// <summary>
        /// Default order values run from 0 to 3, matching the field numbers, and all four options
        /// start enabled.
        /// </summary>
        public UserDefinedFieldsOptions()
            : this(new DelegateValueChooser<IUserDefinedFieldsOptions>(
                new Initializer
                {
                    Field1 = new OrderedOption(true, Field1PropertyName, 0),
                    Field2 = new OrderedOption(true, Field2PropertyName, 1),
                    Field3 = new OrderedOption(true, Field3PropertyName, 2),
                    Field4 = new OrderedOption(true, Field4PropertyName, 3),
                }))
        {
        }

        /// <summary>
        /// Builds new OrderedOption objects from each of the fields in other rather than holding
        /// the instances that other holds.
        /// </summary>
        public UserDefinedFieldsOptions(UserDefinedFieldsOptions other)
            : this(new DelegateValueChooser<IUserDefinedFieldsOptions>(
                new Initializer
                {
                    Field1 = new OrderedOption(other.Field1),
                    Field2 = new OrderedOption(other.Field2),
                    Field3 = new OrderedOption(other.Field3),
                    Field4 = new OrderedOption(other.Field4),
                }))
        {
        }

        public UserDefinedFieldsOptions(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IUserDefinedFieldsOptions>(objectSource))
        {
        }

        /// <summary>
        /// The property factory must exist before the four properties are created. The properties
        /// must hold values before CtorHelper and CreateOptionList read them.
        /// </summary>
        private UserDefinedFieldsOptions(IValueChooser<IUserDefinedFieldsOptions> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<OrderedOption>();
            propertyFactory.CreateProperty(Field1PropertyName, out field1Property, initialValueChooser
                                                                                       .ChooseSerializable(x => x.Field1, TypeUtil.GetType(() => Field1)));
            propertyFactory.CreateProperty(Field2PropertyName, out field2Property, initialValueChooser
                                                                                       .ChooseSerializable(x => x.Field2, TypeUtil.GetType(() => Field2)));
            propertyFactory.CreateProperty(Field3PropertyName, out field3Property, initialValueChooser
                                                                                       .ChooseSerializable(x => x.Field3, TypeUtil.GetType(() => Field3)));
            propertyFactory.CreateProperty(Field4PropertyName, out field4Property, initialValueChooser
                                                                                       .ChooseSerializable(x => x.Field4, TypeUtil.GetType(() => Field4)));

            // CtorHelper runs before the list is built, so the list holds the default replacements
            // rather than nulls, and its options are already labelled.
            CtorHelper();
            CreateOptionList();

            // If any null entries are found, they are dropped. The instance is then passed to
            // ValidateOptions together with a freshly built default instance, and the list is
            // rebuilt from the four fields.
            if (options.RemoveAll(x => x == null) > 0)
            {
                ValidateOptions(new UserDefinedFieldsOptions(), this);
                CreateOptionList();
            }
        }

        private void CtorHelper()
        {
            CheckMissingOptions();
            SetOptionLabels();
        }

        /// <summary>
        /// Assigning a field after construction replaces only the property value; the options list,
        /// built in the constructor, keeps the earlier instance.
        /// </summary>
        public OrderedOption Field1
        {
            get
            {
                return field1Property.Value;
            }

            set
            {
                field1Property.Value = value;
            }
        }

        public OrderedOption Field2
        {
            get
            {
                return field2Property.Value;
            }

            set
            {
                field2Property.Value = value;
            }
        }

        public OrderedOption Field3
        {
            get
            {
                return field3Property.Value;
            }

            set
            {
                field3Property.Value = value;
            }
        }

        public OrderedOption Field4
        {
            get
            {
                return field4Property.Value;
            }

            set
            {
                field4Property.Value = value;
            }
        }

        /// <summary>
        /// Options and OrderedOptions both return the same list instance.
        /// </summary>
        public override IEnumerable<Option> Options
        {
            get { return options; }
        }

        public override IEnumerable<OrderedOption> OrderedOptions
        {
            get { return options; }
        }

        /// <summary>
        /// Ties the expression to this class, so the static property-name fields below can name
        /// members by expression.
        /// </summary>
        private static string GetPropertyName(Expression<Func<UserDefinedFieldsOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void CreateOptionList()
        {
            options = new List<OrderedOption> { Field1, Field2, Field3, Field4 };
        }

        protected override void SetOptionLabels()
        {
            // Labels come from the configured user-defined fields each time this runs, overwriting
            // whatever label the deserialized or copied option carried.
            field1Property.Value.Label = ConfigurableUserDefinedFields.Instance.GetFieldLabel(UserDefinedFields.Label1).Label;
            field2Property.Value.Label = ConfigurableUserDefinedFields.Instance.GetFieldLabel(UserDefinedFields.Label2).Label;
            field3Property.Value.Label = ConfigurableUserDefinedFields.Instance.GetFieldLabel(UserDefinedFields.Label3).Label;
            field4Property.Value.Label = ConfigurableUserDefinedFields.Instance.GetFieldLabel(UserDefinedFields.Label4).Label;
        }

        protected override void SetOptionTooltips()
        {
            field1Property.Value.ToolTip = "This is a tooltip";
        }

        /// <summary>
        /// Any null value is replaced by an enabled default in the same order slot that the default
        /// constructor uses, so a missing Field3 gets order 2.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            if (field1Property.Value == null)
            {
                field1Property.Value = new OrderedOption(true, Field1PropertyName, 0);
            }

            if (field2Property.Value == null)
            {
                field2Property.Value = new OrderedOption(true, Field2PropertyName, 1);
            }

            if (field3Property.Value == null)
            {
                field3Property.Value = new OrderedOption(true, Field3PropertyName, 2);
            }

            if (field4Property.Value == null)
            {
                field4Property.Value = new OrderedOption(true, Field4PropertyName, 3);
            }
        }

        /// <summary>
        /// Base cleanup runs first, and then the property factory that created the four properties
        /// is disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }

        #region Nested Class: Initializer
        class Initializer : IUserDefinedFieldsOptions
        {
            public OrderedOption Field1
            {
                get;
                set;
            }

            public OrderedOption Field2
            {
                get;
                set;
            }

            public OrderedOption Field3
            {
                get;
                set;
            }

            public OrderedOption Field4
            {
                get;
                set;
            }
        }
        #endregion

        private const string VersionValue = "1.0";
        public const string Moniker = "UserDefinedFieldsOptions";

        private readonly PropertyFactory<OrderedOption> propertyFactory;

        private readonly Property<OrderedOption> field1Property;
        /// <summary>
        /// Static initializers run before any instance is built, so these names are ready for the
        /// constructors and for CheckMissingOptions.
        /// </summary>
        public static readonly string Field1PropertyName = GetPropertyName(x => x.Field1);
        private readonly Property<OrderedOption> field2Property;
        public static readonly string Field2PropertyName = GetPropertyName(x => x.Field2);
        private readonly Property<OrderedOption> field3Property;
        public static readonly string Field3PropertyName = GetPropertyName(x => x.Field3);
        private readonly Property<OrderedOption> field4Property;
        public static readonly string Field4PropertyName = GetPropertyName(x => x.Field4);
    }
}
