/*
 * Binds an integer setting to one property of a configuration object through reflection. The
 * constructor resolves the property from a lambda once and sets the label, tooltip, starting value
 * and bounds that the base class holds. GetValue and SetValue then read and write that property on
 * the stored configuration instance. The abstract class in between lets callers use the item
 * knowing only TItem, without TConfiguration.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Configurations
{
  public abstract class IntegerConfigurationItem<TItem> : IntegerConfigurationItem
  {
    public abstract TItem GetValue();

    public abstract void SetValue( TItem value );
  }

  public class IntegerConfigurationItem<TConfiguration, TItem> : IntegerConfigurationItem<TItem> where TItem : IntegerValue
  {
    private readonly TConfiguration configuration;
    public PropertyInfo ConfigurationProperty { get; set; }
    private readonly PropertyInfo propertyInfo;

    public IntegerConfigurationItem( TConfiguration configuration,
                                          Expression<Func<TConfiguration, object>> configurationProperty,
                                          string label,
                                          string tooltip,
                                          int intValue, int minValue, int maxValue )
    {
      this.configuration = configuration;
      this.propertyInfo = GetPropertyInfo(configurationProperty);
      ItemType = typeof (TItem);

      Label = label;
      ToolTip = tooltip;

      // IntegerValue keeps the starting value passed in here, while GetValue reads the live
      // property on the configuration object instead.
      IntegerValue = new IntegerValue(intValue);
      MinValue = minValue;
      MaxValue = maxValue;
    }
    
    public override TItem GetValue()
    {
      // The cast throws InvalidCastException if the property holds something that is not a TItem.
      // A null value passes through as null, because TItem is a class.
      return (TItem)this.propertyInfo.GetValue( this.configuration, null );
    }

    public override void SetValue( TItem value )
    {
      this.propertyInfo.SetValue( this.configuration, value, null );
    }

    /// <summary>
    /// Type.GetProperty does not search properties inherited from base interfaces when
    /// TConfiguration is itself an interface. On a miss, each implemented interface is therefore
    /// tried in the order GetInterfaces returns, and the first match wins. If no interface has the
    /// name either, FrameworkException is thrown with the property name.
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
