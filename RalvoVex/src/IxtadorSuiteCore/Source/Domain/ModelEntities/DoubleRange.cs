/*
 * A minimum/maximum pair of doubles whose changes are raised as property-change notifications. A
 * PropertyFactory built per instance owns the two backing properties. IsValidValue tests a value
 * against both bounds, and Dispose releases the factory.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities
{
   public class DoubleRange : NotifyPropertyChanged, IDisposable
   {
      /// <summary>
      /// Names are taken from the property expressions once and then used as keys when the backing
      /// properties are created.
      /// </summary>
      public static string MinimumPropertyName = TypeUtil.GetPropertyName<DoubleRange>(x => x.Minimum);
      public static string MaximumPropertyName = TypeUtil.GetPropertyName<DoubleRange>(x => x.Maximum);

      private Property<double> minimumProperty;
      private Property<double> maximumProperty;
      private PropertyFactory<DoubleRange> propertyFactory;

      /// <summary>
      /// The default range is 0..0, so IsValidValue accepts only 0 until the bounds are set.
      /// </summary>
      public DoubleRange()
      {
         CTorHelper(0, 0);
      }

      public DoubleRange(double min, double max)
      {
         CTorHelper(min, max);
      }

      private void CTorHelper(double min, double max)
      {
         // The factory must exist before CreateProperty runs, and it reports each value change
         // through OnPropertyChangedEvent.
         propertyFactory = new PropertyFactory<DoubleRange>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(MinimumPropertyName, out minimumProperty, min);
         propertyFactory.CreateProperty(MaximumPropertyName, out maximumProperty, max);
      }

      public double Minimum
      {
         get { return minimumProperty.Value; }
         set
         {
            minimumProperty.Value = value;
         }
      }

      public double Maximum
      {
         get { return maximumProperty.Value; }
         set
         {
            maximumProperty.Value = value;
         }
      }

      /// <summary>
      /// Both bounds are inclusive, so for 0..10 both 0 and 10 pass. If Minimum exceeds Maximum no
      /// value passes, and NaN always fails.
      /// </summary>
      public bool IsValidValue(double value)
      {
         return value >= minimumProperty.Value && value <= maximumProperty.Value;
      }

      public void Dispose()
      {
         propertyFactory.Dispose();
      }
   }
}
