/*
 * Builds the bindable detail table for one ear's wideband tympanometry result. The constructor
 * wraps the graph configuration in a holder, creates the ear property and then every other
 * property through one factory, finds the session's test for that ear and loads it with
 * UpdateData. UpdateData copies the test's average peak, optional custom-frequency average, ear
 * volume and age-based header into properties and shows or hides table rows through LineHeights. A
 * layout change on the configuration only re-targets Ear and does not reload any data. Dispose
 * detaches the configuration handler before disposing the holder and the factory.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using SweepDirection = ValbeLia.IxtadorTympanometry.Domain.Model.SweepDirection;

namespace ValbeLia.IxtadorSuiteCore.Views.WideBand
{
  using Util = ValbeLia.IxtadorCore.Util;

  public class WideBandDetailViewModel : ViewModel
  {
    /// <summary>
    /// Each name is read from a property lambda, so renaming a property keeps its notification name
    /// in step; this one resolves to "LineHeights".
    /// </summary>
    public static readonly string LineHeightsPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.LineHeights);
    public static readonly string EarPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.Ear);
    public static readonly string WBTAveragePropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.WBTAverage);
    public static readonly string SweepDirectionPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.SweepDirection);
    public static readonly string EarVolumePropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.EarVolume);
    public static readonly string EarVolumeStringPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.EarVolumeString);
    public static readonly string PeakPressurePropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.PeakPressure);
    public static readonly string PeakAbsorbanceInPercentagePropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.PeakAbsorbanceInPercentage);
    public static readonly string CustomAvgEnabledPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.CustomAvgEnabled);
    public static readonly string CustomPeakPressurePropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.CustomPeakPressure);
    public static readonly string CustomPeakAbsorbanceInPercentagePropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.CustomPeakAbsorbanceInPercentage);
    public static readonly string CustomMinFrequencyPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.CustomMinFrequency);
    public static readonly string CustomMaxFrequencyPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.CustomMaxFrequency);
    /// <summary>
    /// Resolves to "CustomFreqAvgRowSpanProperty", the public property's actual name, not
    /// "CustomFreqAvgRowSpan".
    /// </summary>
    public static readonly string CustomFreqAvgRowSpanPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.CustomFreqAvgRowSpanProperty);
    public static readonly string DataRowIndex1PropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.DataRowIndex1);
    public static readonly string WbtFrequencyPropertyName = Util.TypeUtil.GetPropertyName((WideBandDetailViewModel x) => x.WbtFrequency);

    private Property<ObservableCollection<GridLength>> lineHeightsProperty;
    private Property<Ear> earProperty;
    private Property<string> wbtAverageProperty;
    private Property<SweepDirection> sweepDirectionProperty;
    private Property<double?> earVolumeProperty;
    private Property<string> earVolumeStringProperty;
    private Property<Pressure> peakPressureProperty;
    private Property<string> peakAbsorbanceInPercentageProperty;
    private Property<bool> customAvgEnabledProperty;
    private Property<Pressure> customPeakPressureProperty;
    private Property<string> customPeakAbsorbanceInPercentageProperty;
    private Property<int> customMinFrequencyProperty;
    private Property<int> customMaxFrequencyProperty;
    private Property<int> customFreqAvgRowSpanProperty;
    private Property<string> dataRowIndex1Property;
    private Property<string> wbtFrequencyProperty;

    /// <summary>
    /// Row heights in pixel units for GridLength. 25 shows a table row and 0 hides it.
    /// </summary>
    private const int LineHeightNormal = 25;
    private const int LineHeightCollapsed = 0;
    private PrincipalHolder<WideBandGraphConfiguration> configurationHolder;

    private PropertyFactory<WideBandDetailViewModel> propertyFactory;

    public WideBandDetailViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider, Ear ear)
    {
      // Must run first: it sets Ear, which the lookup below filters on, and creates the properties
      // that UpdateData writes to.
      CtorHelper(configuration, ear);
      // With no session the test is null, and UpdateData then clears every value instead of
      // throwing.
      var test = dataProvider.Session?.FindTest<WideBandTympanometry>(x => Equals(x.Ear, Ear));
      UpdateData(test);
    }

    private void CtorHelper(WideBandGraphConfiguration configuration, Ear ear)
    {
      configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
      configurationHolder.Principal.PropertyChanged += ConfigurationHolderOnPrincipalsPropertiesChanged;
      // Reuses an existing factory, so a second run does not replace it and drop the properties it
      // already made.
      propertyFactory = propertyFactory ?? new PropertyFactory<WideBandDetailViewModel>(OnPropertyChangedEvent);

      if (earProperty == null)
      {
        // A null ear argument falls back to the configuration's current layout.
        propertyFactory.CreateProperty(EarPropertyName, out earProperty, ear ?? configurationHolder.Principal.Layout);
      }
      else
      {
        // When the ear property already exists, the ear argument is ignored and the layout is
        // taken from the configuration passed in.
        earProperty.Value = configuration.Layout;
      }

      CreateProperties();
    }

    public Ear Ear
    {
      get { return earProperty.Value; }
      set { earProperty.Value = value; }
    }

    public ObservableCollection<GridLength> LineHeights
    {
      get { return lineHeightsProperty.Value; }
    }

    /// <summary>
    /// Plain auto property set to 9 in CreateProperties. It raises no change notification.
    /// </summary>
    public int FontSize
    {
      get;
      set;
    }

    public string WBTAverage
    {
      get { return wbtAverageProperty.Value; }
      set { wbtAverageProperty.Value = value; }
    }

    public string WbtFrequency
    {
      get { return wbtFrequencyProperty.Value; }
      set { wbtFrequencyProperty.Value = value; }
    }

    public SweepDirection SweepDirection
    {
      get { return sweepDirectionProperty.Value; }
      set { sweepDirectionProperty.Value = value; }
    }

    public double? EarVolume
    {
      get { return earVolumeProperty.Value; }
      set
      {
        earVolumeProperty.Value = value;
        // Keeps the display string in step, e.g. 0.84 becomes "0.8" under N1 format; a null value
        // formats to an empty string. UpdateData writes the backing fields directly, so it sets
        // the string itself.
        EarVolumeString = string.Format("{0:N1}", earVolumeProperty.Value);
      }
    }

    public string EarVolumeString
    {
      get { return earVolumeStringProperty.Value; }
      set { earVolumeStringProperty.Value = value; }
    }

    public Pressure PeakPressure
    {
      get { return peakPressureProperty.Value; }
      set { peakPressureProperty.Value = value; }
    }

    public string PeakAbsorbanceInPercentage
    {
      get { return peakAbsorbanceInPercentageProperty.Value; }
      set { peakAbsorbanceInPercentageProperty.Value = value; }
    }

    public bool CustomAvgEnabled
    {
      get { return customAvgEnabledProperty.Value; }
      set { customAvgEnabledProperty.Value = value; }
    }

    public Pressure CustomPeakPressure
    {
      get { return customPeakPressureProperty.Value; }
      set { customPeakPressureProperty.Value = value; }
    }

    public string CustomPeakAbsorbanceInPercentage
    {
      get { return customPeakAbsorbanceInPercentageProperty.Value; }
      set { customPeakAbsorbanceInPercentageProperty.Value = value; }
    }

    public int CustomMinFrequency
    {
      get { return customMinFrequencyProperty.Value; }
      set { customMinFrequencyProperty.Value = value; }
    }

    public int CustomMaxFrequency
    {
      get { return customMaxFrequencyProperty.Value; }
      set { customMaxFrequencyProperty.Value = value; }
    }

    public int CustomFreqAvgRowSpanProperty
    {
      get { return customFreqAvgRowSpanProperty.Value; }
      set { customFreqAvgRowSpanProperty.Value = value; }
    }

    public string DataRowIndex1
    {
      get { return dataRowIndex1Property.Value; }
      set { dataRowIndex1Property.Value = value; }
    }

    public Brush LeftEarBrush
    {
      get;
      set;
    }

    public Brush RightEarBrush
    {
      get;
      set;
    }

    private void CreateProperties()
    {
      // Three row heights, all collapsed at start. UpdateData opens row 0, opens row 1 only for a
      // shown custom average, and never changes row 2.
      propertyFactory.CreateProperty(LineHeightsPropertyName, out lineHeightsProperty,
          new ObservableCollection<GridLength>()
          {
            new GridLength(LineHeightCollapsed),new GridLength(LineHeightCollapsed),
            new GridLength(LineHeightCollapsed)
          });

      propertyFactory.CreateProperty(WBTAveragePropertyName, out wbtAverageProperty);
      propertyFactory.CreateProperty(WbtFrequencyPropertyName, out wbtFrequencyProperty, string.Empty);
      propertyFactory.CreateProperty(SweepDirectionPropertyName, out sweepDirectionProperty);
      propertyFactory.CreateProperty(EarVolumePropertyName, out earVolumeProperty);
      propertyFactory.CreateProperty(EarVolumeStringPropertyName, out earVolumeStringProperty);
      propertyFactory.CreateProperty(PeakPressurePropertyName, out peakPressureProperty);
      propertyFactory.CreateProperty(PeakAbsorbanceInPercentagePropertyName, out peakAbsorbanceInPercentageProperty);
      propertyFactory.CreateProperty(CustomAvgEnabledPropertyName, out customAvgEnabledProperty, false);
      propertyFactory.CreateProperty(CustomPeakPressurePropertyName, out customPeakPressureProperty);
      propertyFactory.CreateProperty(CustomPeakAbsorbanceInPercentagePropertyName, out customPeakAbsorbanceInPercentageProperty);
      propertyFactory.CreateProperty(CustomMinFrequencyPropertyName, out customMinFrequencyProperty);
      propertyFactory.CreateProperty(CustomMaxFrequencyPropertyName, out customMaxFrequencyProperty
        );
      // Starts at a row span of 1. UpdateData raises it to 2 only when the custom-average row is
      // shown.
      propertyFactory.CreateProperty(CustomFreqAvgRowSpanPropertyName, out customFreqAvgRowSpanProperty
        , 1);
      propertyFactory.CreateProperty(DataRowIndex1PropertyName, out dataRowIndex1Property, string.Empty);
      FontSize = 9;
      // FindResource throws if the key is missing. The "as" cast yields null if the resource is
      // not a Brush.
      LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
      RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
    }

    private void ConfigurationHolderOnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only layout changes matter here; the ear follows the layout, but the table keeps the data
      // loaded for the previous ear until UpdateData runs again.
      if (Equals(e.PropertyName, WideBandGraphConfiguration.WideBandGraphLayoutPropertyName))
      {
        earProperty.Value = configurationHolder.Principal.Layout;
      }
    }

    public void UpdateData(WideBandTympanometry widebandTympanometry)
    {
      // Rows are reset on each call, so a test without a custom average collapses a row that an
      // earlier test opened.
      lineHeightsProperty.Value[0] = new GridLength(LineHeightNormal);
      customAvgEnabledProperty.Value = false;
      lineHeightsProperty.Value[1] = new GridLength(LineHeightCollapsed);
      customFreqAvgRowSpanProperty.Value = 1;
      // The custom row opens only when the custom average is enabled and an average peak exists;
      // otherwise it stays collapsed with span 1.
      if (widebandTympanometry?.WBCustomFreqAvg != null && widebandTympanometry.WBCustomFreqAvg.Enabled)
      {
        if (widebandTympanometry?.WbtAveragePeak != null)
        {
          customAvgEnabledProperty.Value = true;
          lineHeightsProperty.Value[1] = new GridLength(LineHeightNormal);
          customFreqAvgRowSpanProperty.Value = 2;
        }
      }

      // Without an average peak there is nothing to show: the ear volume and sweep direction are
      // cleared too, even if the 226 Hz result exists, and strings become empty rather than null
      // so bindings show blanks.
      if (widebandTympanometry?.WbtAveragePeak == null)
      {
        sweepDirectionProperty.Value = null;
        earVolumeProperty.Value = null;
        earVolumeStringProperty.Value = string.Empty;
        peakPressureProperty.Value = null;
        customPeakPressureProperty.Value = null;
        peakAbsorbanceInPercentageProperty.Value = string.Empty;
        customPeakAbsorbanceInPercentageProperty.Value = string.Empty;
        wbtAverageProperty.Value = string.Empty;
        customAvgEnabledProperty.Value = false;
        customFreqAvgRowSpanProperty.Value = 1;
        dataRowIndex1Property.Value = string.Empty;
        wbtFrequencyProperty.Value = string.Empty;
        return;
      }

      dataRowIndex1Property.Value = "1";
      // The 226 Hz result may be missing while the wideband peak exists; the null-conditional then
      // leaves direction and volume null, and the volume string becomes empty.
      sweepDirectionProperty.Value = widebandTympanometry.StandardTympanometry226?.SweepDirection;
      earVolumeProperty.Value = widebandTympanometry.StandardTympanometry226?.EarCanalVolumeOrC1;
      earVolumeStringProperty.Value = string.Format("{0:N1}", widebandTympanometry.StandardTympanometry226?.EarCanalVolumeOrC1);
      peakPressureProperty.Value = new Pressure(widebandTympanometry.WbtAveragePeak.Pressure);
      // Equals with double.NaN is true for NaN, unlike ==, so a missing absorbance shows the NP
      // phrase. Otherwise a fraction becomes a rounded percent, e.g. 0.734 gives 73.4, which
      // becomes "73".
      peakAbsorbanceInPercentageProperty.Value = Equals(widebandTympanometry.WbtAveragePeak.Absorbance, double.NaN) ? Resources.NPPhrase : Convert.ToInt32((widebandTympanometry.WbtAveragePeak.Absorbance * 100)).ToString();

      // The frequency field doubles as a mode flag: 0 selects the wideband-average label, -1 the
      // custom-average label, and any other value is shown as a number, e.g. 1000 gives "1000".
      if (widebandTympanometry.WbtAveragePeak.WbtFrequency == 0)
      {
        wbtFrequencyProperty.Value = Resources.WideBandAvgPhrase;
      }
      else if (widebandTympanometry.WbtAveragePeak.WbtFrequency == -1)
      {
        wbtFrequencyProperty.Value = Resources.WideBandCustomAvgPhrase;
      }
      else
      {
        wbtFrequencyProperty.Value = Convert.ToString(widebandTympanometry.WbtAveragePeak.WbtFrequency);
      }

      if (widebandTympanometry.WBCustomFreqAvg != null && widebandTympanometry.WBCustomFreqAvg.Enabled)
      {
        customPeakPressureProperty.Value = new Pressure(widebandTympanometry.WBCustomFreqAvg.PeakPressure);
        // Same percent conversion as the main peak, including the NP phrase for NaN.
        customPeakAbsorbanceInPercentageProperty.Value = Equals(widebandTympanometry.WBCustomFreqAvg.PeakAbsorbance, double.NaN) ? Resources.NPPhrase : Convert.ToInt32((widebandTympanometry.WBCustomFreqAvg.PeakAbsorbance * 100)).ToString();
        customMinFrequencyProperty.Value = widebandTympanometry.WBCustomFreqAvg.MinFrequency;
        customMaxFrequencyProperty.Value = widebandTympanometry.WBCustomFreqAvg.MaxFrequency;
      }
      else
      {
        // A disabled custom average stores -1 as the min and max frequency. The percent becomes
        // null here, while the early-return path sets it to an empty string.
        customPeakPressureProperty.Value = null;
        customPeakAbsorbanceInPercentageProperty.Value = null;
        customMinFrequencyProperty.Value = -1;
        customMaxFrequencyProperty.Value = -1;
      }

      // Only adult and infant ages set the header; for any other age, WBTAverage keeps whatever an
      // earlier call left in it.
      if (Equals(widebandTympanometry.ClientAge, SuiteClientAge.Adult))
      {
        if (widebandTympanometry.WBCustomFreqAvg != null && widebandTympanometry.WBCustomFreqAvg.Enabled)
        {
          // The header format gets three arguments: the age's range phrase, then the min and max
          // frequencies just stored above.
          wbtAverageProperty.Value = string.Format(Resources.WideBandDetailTableHeader, Resources.WideBandWBTAverageRangeForAdult, customMinFrequencyProperty.Value, customMaxFrequencyProperty.Value);
        }
        else
        {
          wbtAverageProperty.Value = Resources.WideBandWBTAverageForAdult;
        }
      }
      else if (Equals(widebandTympanometry.ClientAge, SuiteClientAge.Infant))
      {
        if (widebandTympanometry.WBCustomFreqAvg != null && widebandTympanometry.WBCustomFreqAvg.Enabled)
        {
          wbtAverageProperty.Value = string.Format(Resources.WideBandDetailTableHeader, Resources.WideBandWBTAverageRangeForInfant, customMinFrequencyProperty.Value, customMaxFrequencyProperty.Value);
        }
        else
        {
          wbtAverageProperty.Value = Resources.WideBandWBTAverageForInfant;
        }
      }
    }

    public override void Dispose()
    {
      // The handler is removed before the holder is disposed, so a later layout change cannot
      // reach a disposed view model.
      if (configurationHolder?.Principal != null)
      {
        configurationHolder.Principal.PropertyChanged -= ConfigurationHolderOnPrincipalsPropertiesChanged;
      }

      propertyFactory.Dispose();
      configurationHolder?.Dispose();
      base.Dispose();
    }
  }
}
