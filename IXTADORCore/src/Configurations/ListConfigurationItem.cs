/*
 * Binds a setting whose value comes from a fixed Enumeration set to one property of a
 * configuration object through reflection. The constructor resolves the property from a lambda
 * once and stores the Mapper that pairs each TItem with a string. GetValue and SetValue then read
 * and write that property on the stored configuration instance. The item owns its Mapper: Dispose
 * disposes it and skips it when it is null.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Configurations
{
  public abstract class ListConfigurationItem<TItem> : ConfigurationItem where TItem : Enumeration<TItem>
  {
    public Mapper<TItem, string> Mapper { get; set; }
    public abstract TItem GetValue();

    public abstract void SetValue( TItem value );

    public override void Dispose()
    {
      Mapper?.Dispose();
    }
  }

  public class ListConfigurationItem<TConfiguration, TItem> : ListConfigurationItem<TItem> where TItem : Enumeration<TItem>
  {
    private readonly TConfiguration configuration;
    public PropertyInfo ConfigurationProperty { get; set; }
    private readonly PropertyInfo propertyInfo;

    public ListConfigurationItem( TConfiguration configuration,
                                          Expression<Func<TConfiguration, object>> configurationProperty,
                                          string label,
                                          string tooltip,
                                          Mapper<TItem, string> mapper  )
    {
      this.configuration = configuration;
      this.propertyInfo = GetPropertyInfo(configurationProperty);
      ItemType = typeof (TItem);

      Mapper = mapper;

      Label = label;
      ToolTip = tooltip;
    }
    
    public override TItem GetValue()
    {
      // Throws InvalidCastException when the property's current value is not a TItem.
      return (TItem)this.propertyInfo.GetValue( this.configuration, null );
    }

    public override void SetValue( TItem value )
    {
      // PropertyInfo.SetValue throws ArgumentException if the resolved property has no setter.
      this.propertyInfo.SetValue( this.configuration, value, null );
    }

    /// <summary>
    /// The direct property is tried first, then each implemented interface in GetInterfaces order,
    /// because GetProperty on an interface type skips members of its base interfaces. An unresolved
    /// name throws FrameworkException.
    /// </summary>
    private static PropertyInfo GetPropertyInfo( Expression<Func<TConfiguration, object>> propertyExpression )
    {
      var propertyName = TypeUtil.GetPropertyName( propertyExpression );
      var type = typeof(TConfiguration);
      var info = type.GetProperty(propertyName);

      if (info == null)
      {
        //let's check to see if its part of any implemented interfaces
        foreach( Type @interface in type.GetInterfaces() )
        {
          if( (info = @interface.GetProperty(propertyName)) != null )
            break;
        }
      }
      
      if (info == null)
      {
        throw new FrameworkException(ErrorMessageFormatString, propertyName);
      }

      return info;
    }
  }
}
