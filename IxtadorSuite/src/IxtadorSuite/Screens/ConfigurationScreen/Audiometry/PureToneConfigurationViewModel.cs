/*
 * Edits which frequencies count toward the air- and bone-conduction pure-tone averages. The
 * constructor reads the current audiometry configuration once and starts each list from a fixed
 * candidate set. It then marks the configured frequencies as selected and wraps each list in a
 * view model property carrying a label and tooltip from resources. The view binds to these
 * properties, and Dispose releases the factory and both lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Audiometry
{
	public class PureToneConfigurationViewModel : ViewModel
	{
		public static readonly string AirConductionPureToneAverageFrequenciesPropertyName = GetPropertyName(x => x.AirConductionPureToneAverageFrequencies);
		public static readonly string BoneConductionPureToneAverageFrequenciesPropertyName = GetPropertyName(x => x.BoneConductionPureToneAverageFrequencies);

		public PureToneConfigurationViewModel()
		{
			IAudiometryConfiguration audiometryConfiguration = Configuration.Instance.AudiometryConfiguration;
			PropertyFactory = new ViewModelPropertyFactory<PureToneConfigurationViewModel>(OnPropertyChangedEvent);

			// Each configured frequency is selected one by one among the twelve air-conduction
			// candidates, so the fixed list decides which choices the user sees.
			SelectableItems<Hertz> airConductionFrequencies = new SelectableItems<Hertz>(AllPossibleAirConductionPureToneAverageFrequencies);
			foreach (Hertz frequency in audiometryConfiguration.AirConductionPureToneAverageFrequencies)
			{
				airConductionFrequencies.SelectItem(frequency);
			}
			// The out argument is how the readonly field gets assigned, which C# only allows
			// inside a constructor.
			PropertyFactory.CreateProperty(AirConductionPureToneAverageFrequenciesPropertyName,
				                           Resources.AirConductionPureToneFrequenciesPhrase,
			    						   Resources.AirConductionPureToneFrequenciesToolTip,
			    						   out airConductionPureToneAverageFrequenciesProperty,
			    						   airConductionFrequencies);

			// Same pattern for bone conduction, whose ten candidates leave out the F125 and F12000
			// entries of the air list.
			SelectableItems<Hertz> boneConductionFrequencies = new SelectableItems<Hertz>(AllPossibleBoneConductionPureToneAverageFrequencies);
			foreach (Hertz frequency in audiometryConfiguration.BoneConductionPureToneAverageFrequencies)
			{
				boneConductionFrequencies.SelectItem(frequency);
			}
			PropertyFactory.CreateProperty(BoneConductionPureToneAverageFrequenciesPropertyName,
			    						   Resources.BoneConductionPureToneFrequenciesPhrase,
			    						   Resources.BoneConductionPureToneFrequenciesToolTip,
										   out boneConductionPureToneAverageFrequenciesProperty,
			    						   boneConductionFrequencies);
		}

		private readonly ViewModelProperty<SelectableItems<Hertz>> airConductionPureToneAverageFrequenciesProperty;
		public ViewModelProperty<SelectableItems<Hertz>> AirConductionPureToneAverageFrequencies
		{
			get { return airConductionPureToneAverageFrequenciesProperty; }
		}

		/// <summary>
		/// Each get re-reads the property's current value, so this follows any replacement of the
		/// air-conduction list rather than holding the first one.
		/// </summary>
		public IEnumerable AirConductionPureToneAverageSelected
		{
			get { return airConductionPureToneAverageFrequenciesProperty.Value.SelectedItems; }
		}

		private readonly ViewModelProperty<SelectableItems<Hertz>> boneConductionPureToneAverageFrequenciesProperty;
		public ViewModelProperty<SelectableItems<Hertz>> BoneConductionPureToneAverageFrequencies
		{
			get { return boneConductionPureToneAverageFrequenciesProperty; }
		}

		/// <summary>
		/// Static lists are initialized before any instance constructor runs, so the constructor
		/// can use them even though they are declared below it.
		/// </summary>
		private static readonly List<Hertz> AllPossibleAirConductionPureToneAverageFrequencies =
			new List<Hertz>
			{
				FrequencyUtil.F125,
				FrequencyUtil.F250,
				FrequencyUtil.F500,
				FrequencyUtil.F750,
				FrequencyUtil.F1000,
				FrequencyUtil.F1500,
				FrequencyUtil.F2000,
				FrequencyUtil.F3000,
				FrequencyUtil.F4000,
				FrequencyUtil.F6000,
				FrequencyUtil.F8000,
				FrequencyUtil.F12000
			};

		private static readonly List<Hertz> AllPossibleBoneConductionPureToneAverageFrequencies =
			new List<Hertz>
			{
				FrequencyUtil.F250,
				FrequencyUtil.F500,
				FrequencyUtil.F750,
				FrequencyUtil.F1000,
				FrequencyUtil.F1500,
				FrequencyUtil.F2000,
				FrequencyUtil.F3000,
				FrequencyUtil.F4000,
				FrequencyUtil.F6000,
				FrequencyUtil.F8000,
			};

		private static string GetPropertyName(Expression<Func<PureToneConfigurationViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		private ViewModelPropertyFactory<PureToneConfigurationViewModel> PropertyFactory;
		/// <summary>
		/// The view model created both SelectableItems objects, so it disposes them here after the
		/// factory, and the null checks skip any value that is null.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			PropertyFactory.Dispose();
			if (airConductionPureToneAverageFrequenciesProperty.Value != null)
			{
				airConductionPureToneAverageFrequenciesProperty.Value.Dispose();
			}
			if (boneConductionPureToneAverageFrequenciesProperty.Value != null)
			{
				boneConductionPureToneAverageFrequenciesProperty.Value.Dispose();
			}
		}
	}
}
