/*
 * View model for an OAE value chart. Update takes a screener test and rebuilds everything the
 * chart shows: the axis settings, ear markers, pass line, emission points, noise-floor points and
 * four norm bands. The norm bands come from static tables keyed by frequency label. A frequency
 * between two table entries is filled in by straight-line interpolation, and one outside the table
 * is left out. Each observable value sits in a Property made by a per-instance PropertyFactory,
 * which raises the change events. Dispose releases that factory and empties the collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.OAE;
using Telerik.Charting;


namespace ValbeLia.IxtadorSuiteCore.Source.Views.OAE
{
   public class ValueChartViewModel : ChartViewModel
   {
      #region Fields and Properties

      /// <summary>
      /// Names are filled in by the static constructor and used as keys when the instance
      /// constructor creates the properties.
      /// </summary>
      public static readonly string MinAmplitudeEnabledPropertyName;
      public static readonly string ShowNormDataPropertyName;
      public static readonly string NormDataLegendVisibilityPropertyName;
      public static string BlueXVisiblePropertyName;
      public static string RedDotVisiblePropertyName;
      private Property<bool> minAmplitudeEnabledProperty;
      private Property<bool> showNormDataProperty;
      private Property<Visibility> normDataLegendVisibilityProperty;
      private Property<bool> blueXVisibleProperty;
      private Property<bool> redDotVisibleProperty;

      /// <summary>
      /// Emission value per test frequency, tagged with the test's ear.
      /// </summary>
      private ObservableCollection<EarColorPoint> valuePoints;
      private ObservableCollection<FrequencyPoint> nfPoints;
      /// <summary>
      /// Per-instance norm bands, rebuilt from the static tables on each Update. They stay empty
      /// for TE tests.
      /// </summary>
      private List<FrequencyPoint> fivePercentNormPoints;
      private List<FrequencyPoint> tenPercentNormPoints;
      private List<FrequencyPoint> nintyPercentNormPoints;
      private List<FrequencyPoint> nintyFivePercentNormPoints;

      private PropertyFactory<ValueChartViewModel> propertyFactory;

      /// <summary>
      /// Shared norm tables, one point per frequency label from "0.75" to "8.0". UpdateNormPoints
      /// only reads them.
      /// </summary>
      public static List<FrequencyPoint> FivePercentNormData;
      public static List<FrequencyPoint> TenPercentNormData;
      public static List<FrequencyPoint> NintyPercentNormData;
      public static List<FrequencyPoint> NintyFivePercentNormData;

      private static List<double> calculated;

      /// <summary>
      /// The language runs this before any instance exists, so the property names are ready when
      /// the instance constructor uses them.
      /// </summary>
      static ValueChartViewModel()
      {
         MinAmplitudeEnabledPropertyName = GetPropertyName(x => x.MinAmplitudeEnabled);
         ShowNormDataPropertyName = GetPropertyName(x => x.ShowNormData);
         NormDataLegendVisibilityPropertyName = GetPropertyName(x => x.NormDataLegendVisibility);
         BlueXVisiblePropertyName = GetPropertyName(x => x.BlueXVisible);
         RedDotVisiblePropertyName = GetPropertyName(x => x.RedDotVisible);

     calculated = new List<double>
         {
            1.6, 2.5, 3.2, 3.5, 3.6, 4.5, 5, 5.6, 6.3, 7, 7.1
         };

         NintyFivePercentNormData = new List<FrequencyPoint>
            {
            new FrequencyPoint("0.75", 5.95),
            new FrequencyPoint("1.0", 7.65),
            new FrequencyPoint("1.5", 3.83),
            new FrequencyPoint("2.0", -0.9),
            new FrequencyPoint("3.0", -2.3),
            new FrequencyPoint("4.0", 0.18),
            new FrequencyPoint("6.0", -2.08),
            new FrequencyPoint("8.0", -9.97),
         };
         NintyPercentNormData = new List<FrequencyPoint>
         {
            new FrequencyPoint("0.75", 2.4),
            new FrequencyPoint("1.0", 4.4),
            new FrequencyPoint("1.5", 0.43),
            new FrequencyPoint("2.0", -3.5),
            new FrequencyPoint("3.0", -5.55),
            new FrequencyPoint("4.0", -4.42),
            new FrequencyPoint("6.0", -6.88),
            new FrequencyPoint("8.0", -12.85),
         };
         TenPercentNormData = new List<FrequencyPoint>
         {
            new FrequencyPoint("0.75", -10.4),
            new FrequencyPoint("1.0", -8.1),
            new FrequencyPoint("1.5", -6.73),
            new FrequencyPoint("2.0", -9.85),
            new FrequencyPoint("3.0", -11.5),
            new FrequencyPoint("4.0", -5.93),
            new FrequencyPoint("6.0", -7.84),
            new FrequencyPoint("8.0", -22.2),
         };
         FivePercentNormData = new List<FrequencyPoint>
         {
            new FrequencyPoint("0.75", -13.6),
            new FrequencyPoint("1.0", -12.05),
            new FrequencyPoint("1.5", -9.8),
            new FrequencyPoint("2.0", -13.9),
            new FrequencyPoint("3.0", -16.25),
            new FrequencyPoint("4.0", -9.23),
            new FrequencyPoint("6.0", -11),
            new FrequencyPoint("8.0", -26)
         };
         }

      /// <summary>
      /// Collections are created here and only cleared afterwards, never replaced, so the
      /// references returned by the getters stay the same for the object's lifetime.
      /// </summary>
      public ValueChartViewModel()
      {
         valuePoints = new ObservableCollection<EarColorPoint>();
         nfPoints = new ObservableCollection<FrequencyPoint>();

         propertyFactory = new PropertyFactory<ValueChartViewModel>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(MinAmplitudeEnabledPropertyName, out minAmplitudeEnabledProperty, false);
         // ShowNormData and NormDataLegendVisibility get no starting value here; Update sets both.
         propertyFactory.CreateProperty(ShowNormDataPropertyName, out showNormDataProperty);
         propertyFactory.CreateProperty(NormDataLegendVisibilityPropertyName, out normDataLegendVisibilityProperty);
         propertyFactory.CreateProperty(BlueXVisiblePropertyName, out blueXVisibleProperty, false);
         propertyFactory.CreateProperty(RedDotVisiblePropertyName, out redDotVisibleProperty, false);

         fivePercentNormPoints = new List<FrequencyPoint>();
         tenPercentNormPoints = new List<FrequencyPoint>();
         nintyPercentNormPoints = new List<FrequencyPoint>();
         nintyFivePercentNormPoints = new List<FrequencyPoint>();

         }

      /// <summary>
      /// Read-only; Update sets it through the backing property whenever the test's MinPassValue is
      /// negative.
      /// </summary>
      public bool MinAmplitudeEnabled
      {
         get { return minAmplitudeEnabledProperty.Value; }
      }


      /// <summary>
      /// NormDataVisibility is a plain auto-property, so the setter raises its change by hand after
      /// updating it. False gives Hidden, which keeps the space in the layout, not Collapsed.
      /// </summary>
      public bool ShowNormData
      {
         get { return showNormDataProperty.Value; }
         set
         {
            showNormDataProperty.Value = value;
            NormDataVisibility = value ? Visibility.Visible : Visibility.Hidden;
            NotifyPropertyChanged("NormDataVisibility");
         }
         }

      public Visibility NormDataVisibility { get; private set; }

      public Visibility NormDataLegendVisibility
      {
         get { return normDataLegendVisibilityProperty.Value; }
         set { normDataLegendVisibilityProperty.Value = value; }
      }

      /// <summary>
      /// RedDotVisible and BlueXVisible are set together in Update, so after an Update exactly one
      /// of them is true.
      /// </summary>
      public bool RedDotVisible
      {
         get { return redDotVisibleProperty.Value; }
         private set { redDotVisibleProperty.Value = value; }
      }

      public bool BlueXVisible
      {
         get { return blueXVisibleProperty.Value; }
         private set { blueXVisibleProperty.Value = value; }
      }

      public ObservableCollection<EarColorPoint> ValuePoints
      {
         get { return valuePoints; }
      }

      public ObservableCollection<FrequencyPoint> NfPoints
      {
         get { return nfPoints; }
      }

      public List<FrequencyPoint> FivePercentNormPoints
      {
         get { return fivePercentNormPoints; }
      }

      public List<FrequencyPoint> TenPercentNormPoints
      {
         get { return tenPercentNormPoints; }
      }

      public List<FrequencyPoint> NintyPercentNormPoints
      {
         get { return nintyPercentNormPoints; }
      }

      public List<FrequencyPoint> NintyFivePercentNormPoints
      {
         get { return nintyFivePercentNormPoints; }
      }


      #endregion


      /// <summary>
      /// Fixes the source type so the lambdas in the static constructor compile against this view
      /// model.
      /// </summary>
      public static string GetPropertyName(Expression<System.Func<ValueChartViewModel, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }


      #region Methods

      /// <summary>
      /// base.Update runs first, and then every collection is cleared and refilled, so calling
      /// Update again replaces the chart's content rather than adding to it.
      /// </summary>
      public override void Update(IOAEScreenerTest test)
      {
         base.Update(test);

         // A negative minimum pass value turns on the pass line drawn below.
         minAmplitudeEnabledProperty.Value = test.MinPassValue < 0;

         // View settings.
         YAxisRange = new DoubleRange(-30, 30);
         // With the -30..30 Y range set just above, a 10 dB interval gives ticks at -30, -20, -10,
         // 0, 10, 20 and 30.
         YAxisMajorTickInterval = 10;
         YAxisLabel = Resources.DbSPLPhrase;
         // Only a DpTest gets the DP title; every other test type gets the TE title.
         Title = test is DpTest ? Resources.DpOaeValueChartTitle : Resources.TeOaeValueChartTitle;

         BlueXVisible = Equals(test.Ear, Ear.Left);
         // Must follow the BlueXVisible assignment, because it reads that value: a left ear gives
         // the blue X, and any other ear gives the red dot.
         RedDotVisible = !BlueXVisible;

         ShowNormData = test.ShowNormData;

         // Norm bands are built only for non-TE tests below, so their legend is collapsed for TE.
         NormDataLegendVisibility =
            Equals(test.TestType, TestType.TE.Value) ? Visibility.Collapsed : Visibility.Visible;

         // PassPoints is the base class's collection. When the pass line is on, it gets one point
         // per frequency label, all at MinPassValue; otherwise it stays empty.
         PassPoints.Clear();
         if (MinAmplitudeEnabled)
         {
            foreach (FrequencyLabel freqLabel in test.FrequencyLabels)
            {
               PassPoints.Add(new FrequencyPoint(freqLabel.Label, test.MinPassValue));
            }
         }

         Ear currentEar = test.Ear;

         NfPoints.Clear();
         ValuePoints.Clear();
         fivePercentNormPoints.Clear();
         tenPercentNormPoints.Clear();
         nintyPercentNormPoints.Clear();
         nintyFivePercentNormPoints.Clear();
         foreach (var valueData in test.TestDataList)
         {
            // A NaN emission is still plotted, at -35, which is below the -30 floor of the Y range
            // set above. A NaN noise floor, by contrast, gets no point at all.
            ValuePoints.Add(new EarColorPoint(valueData.FrequencyLabel, double.IsNaN(valueData.Emission) ? -35.0 : valueData.Emission, currentEar));
            if (!double.IsNaN(valueData.NF))
            {
               NfPoints.Add(new FrequencyPoint(valueData.FrequencyLabel, valueData.NF));
            }
            // This runs once per data entry, but UpdateNormPoints skips labels it already holds,
            // so a repeated label adds no second norm point.
            if (!test.TestType.Equals(TestType.TE.Value))
            {
               UpdateNormPoints(valueData.FrequencyLabel, FivePercentNormData, fivePercentNormPoints);
               UpdateNormPoints(valueData.FrequencyLabel, TenPercentNormData, tenPercentNormPoints);
               UpdateNormPoints(valueData.FrequencyLabel, NintyPercentNormData, nintyPercentNormPoints);
               UpdateNormPoints(valueData.FrequencyLabel, NintyFivePercentNormData, nintyFivePercentNormPoints);
            }
         }
      }

      private void NotifyPropertyChanged(string propertyName)
      {
         OnPropertyChangedEvent(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
         }

      /// <summary>
      /// Adds to normPoints at most one point for the label. A label that is in the table is copied
      /// as is. A label between two table entries is interpolated from the nearest lower and
      /// nearest higher XValue. Below the first entry or above the last, one neighbour is null, so
      /// the point stays null when it is passed to AddIfNotNull.
      /// </summary>
      private void UpdateNormPoints(string frequencyLabel, List<FrequencyPoint> normData, List<FrequencyPoint> normPoints)
      {
         // Guards against duplicate labels in the test data.
         if (normPoints.Any(np => np.Frequency == frequencyLabel))
         {
            return;
         }
         double frequency = 0;
         ParseUtil.TryParseDouble(frequencyLabel, out frequency);
         // The exact match is by label string, so "1" and "1.0" do not match here; such a label
         // falls through to interpolation by its parsed value.
         FrequencyPoint point = normData.FirstOrDefault(x => x.Frequency == frequencyLabel);
         if (point == null)
         {
            FrequencyPoint previous = normData.FindLast(p => p.XValue < frequency);
            FrequencyPoint next = normData.FirstOrDefault(p => p.XValue > frequency);
            // Because previous is strictly below the frequency and next strictly above it, their
            // XValues always differ, so CalculateNormY never divides by zero.
            if (previous != null && next != null)
            {
               point = new FrequencyPoint(frequencyLabel, CalculateNormY(previous, next, frequency));
            }
         }
         normPoints.AddIfNotNull(point);
      }

      /// <summary>
      /// Linear interpolation between p1 and p2 at x. For example, with points at x 2 and 3 whose y
      /// values are -0.9 and -2.3, x 2.5 gives -1.4 × 0.5 / 1 + (-0.9) = -1.6.
      /// </summary>
      private double CalculateNormY(FrequencyPoint p1, FrequencyPoint p2, double x)
      {
         return ((p2.YValue - p1.YValue) * (x - p1.XValue) / (p2.XValue - p1.XValue)) + p1.YValue;
      }

      /// <summary>
      /// The base is disposed first, then this instance's property factory. The collections are
      /// cleared but stay allocated.
      /// </summary>
      public override void Dispose()
      {
         base.Dispose();

         propertyFactory.Dispose();

         valuePoints.Clear();
         nfPoints.Clear();
         fivePercentNormPoints.Clear();
         tenPercentNormPoints.Clear();
         nintyPercentNormPoints.Clear();
         nintyFivePercentNormPoints.Clear();
      }
      #endregion
   }
}
