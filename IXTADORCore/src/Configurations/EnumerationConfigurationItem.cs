using System;
using System.Linq.Expressions;
using System.Reflection;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    ///   Contains all the relevant metadata for an enumeration'ish configuration property item.
    /// </summary>
    public abstract class EnumerationConfigurationItem<TItem> : ConfigurationItem where TItem : Enumeration<TItem>
    {
        /// <summary>
        ///   Gets the value.
        /// </summary>
        /// <returns></returns>
        public abstract TItem GetValue();

        /// <summary>
        ///   Sets the value.
        /// </summary>
        /// <param name = "value">The value.</param>
        public abstract void SetValue(TItem value);

        /// <summary>
        ///   Gets or sets the mapper.
        /// </summary>
        /// <value>The mapper.</value>
        public Mapper<TItem, string> Mapper { get; set; }
    }

    /// <summary>
    /// </summary>
    /// <typeparam name = "TConfiguration"></typeparam>
    /// <typeparam name = "TItem"></typeparam>
    public class EnumerationConfigurationItem<TConfiguration, TItem> : EnumerationConfigurationItem<TItem>
        where TItem : Enumeration<TItem>
    {
        private readonly TConfiguration configuration;
        private readonly PropertyInfo propertyInfo;

        #region Construction

        /// <summary>
        ///   Gets or sets the configuration property.
        /// </summary>
        /// <value>The configuration property.</value>
        public PropertyInfo ConfigurationProperty { get; set; }

        /// <summary>
        ///   Initializes a new instance of the EnumerationConfigurationItem class.
        /// </summary>
        /// <param name = "configuration">The configuration.</param>
        /// <param name="configurationProperty">The configuration property.</param>
        /// <param name = "label">The label.</param>
        /// <param name = "tooltip">The configurationProperty tooltip.</param>
        /// <param name="mapper">The mapper.</param>
        public EnumerationConfigurationItem(
            TConfiguration configuration,
            Expression<System.Func<TConfiguration, object>> configurationProperty,
            string label,
            string tooltip,
            Mapper<TItem, string> mapper)
        {
            this.configuration = configuration;

            // The property is resolved once here, so a bad expression fails at construction rather
            // than on first use.
            propertyInfo = GetPropertyInfo(configurationProperty);

            ItemType = typeof (TItem);

            Mapper = mapper;

            Label = label;

            ToolTip = tooltip;
        }

        #endregion

        public override TItem GetValue()
        {
            // The cast fails if the property does not hold a TItem.
            return (TItem) propertyInfo.GetValue(configuration, null);
        }

        public override void SetValue(TItem value)
        {
            propertyInfo.SetValue(configuration, value, null);
        }

        /// <summary>
        /// Looks on the type first, then on each of its interfaces in order, and takes the first
        /// match. This lets TConfiguration be an interface type whose property is declared on a
        /// base interface.
        /// </summary>
        private static PropertyInfo GetPropertyInfo(Expression<System.Func<TConfiguration, object>> propertyExpression)
        {
            var name = TypeUtil.GetPropertyName(propertyExpression);
            var type = typeof (TConfiguration);
            var result = type.GetProperty(name);
            if (result == null)
            {
                foreach (var it in type.GetInterfaces())
                {
                    result = it.GetProperty(name);
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            if (result == null)
            {
                // Reports the unresolved property name through ErrorMessageFormatString.
                throw new FrameworkException(ErrorMessageFormatString, name);
            }

            return result;
        }

        #region IDisposable

        /// <summary>
        ///   Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion
    }
}
