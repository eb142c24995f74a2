/*
 * Exposes a text style for editing as six defaulted view-model properties: font family, size,
 * horizontal alignment, bold, italic and underline. Each property is tied to the matching
 * TextSettings property and to a value provider. Font family, size and alignment get lists of
 * choices; the three flags do not. SaveChanges, ResetIsChanged and Dispose fan out to all six
 * properties, and IsChanged checks them in the same order, so a new property must be added to each
 * of these methods. SettingsEnabled is a separate flag that raises change notification when set.
 */
using System.Collections.Generic;
using System.Linq;


using ValbeLia.IxtadorCoreReporting.Properties;

using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCoreReporting.Views
{
	public class TextSettingsViewModel : ViewModel, IChanged
	{
		#region Property Names

		/// <summary>
		/// Names come from property expressions rather than literals, so they follow a property
		/// rename. Each name is passed twice to its property's constructor.
		/// </summary>
		public static readonly string FontFamilyPropertyName = TypeUtil.GetPropertyName<TextSettingsViewModel>(x => x.FontFamily);
		public static readonly string FontSizePropertyName = TypeUtil.GetPropertyName<TextSettingsViewModel>(x => x.FontSize);
		public static readonly string HorizontalAlignmentPropertyName = TypeUtil.GetPropertyName<TextSettingsViewModel>(x => x.HorizontalAlignment);
		public static readonly string BoldPropertyName = TypeUtil.GetPropertyName<TextSettingsViewModel>(x => x.Bold);
		public static readonly string ItalicPropertyName = TypeUtil.GetPropertyName<TextSettingsViewModel>(x => x.Italic);
		public static readonly string UnderlinedPropertyName = TypeUtil.GetPropertyName<TextSettingsViewModel>(x => x.Underlined);

		#endregion

		#region Fields

		private readonly DefaultedViewModelProperty<string> fontFamilyProperty;
		private readonly DefaultedViewModelProperty<double> fontSizeProperty;
		private readonly DefaultedViewModelProperty<System.Windows.HorizontalAlignment> horizontalAlignmentProperty;
		private readonly DefaultedViewModelProperty<bool> boldProperty;
		private readonly DefaultedViewModelProperty<bool> italicProperty;
		private readonly DefaultedViewModelProperty<bool> underlinedProperty;

		private bool settingsEditEnabled;

		/// <summary>
		/// Choices offered for font size; Dispose clears this list.
		/// </summary>
		private List<double> DefaultFontSizes = new List<double>() { 8, 10, 12, 15, 18, 20, 25 };

		/// <summary>
		/// Choices offered for horizontal alignment: Left, Center and Right only, with no Stretch.
		/// Dispose clears this list.
		/// </summary>
		private List<System.Windows.HorizontalAlignment> HorizontalAligments = new List<System.Windows.HorizontalAlignment>() { System.Windows.HorizontalAlignment.Left, System.Windows.HorizontalAlignment.Center, System.Windows.HorizontalAlignment.Right };
		#endregion

		#region Constructor
		public TextSettingsViewModel(TextSettings textSettings, IValueProvider valueProvider)
		{
			// Font family choices are the names of all font families that System.Drawing reports
			// when this view model is constructed.
			fontFamilyProperty = new DefaultedViewModelProperty<string>(
				FontFamilyPropertyName,
				textSettings.FontFamilyProperty,
				Resources.FontPhrase,
				Resources.FontToolTip,
				valueProvider,
				FontFamilyPropertyName,
            System.Drawing.FontFamily.Families.Select(x => x.Name).ToList());

			fontSizeProperty = new DefaultedViewModelProperty<double>(
				FontSizePropertyName,
				textSettings.FontSizeProperty,
				Resources.FontSizePhrase,
				Resources.FontSizeToolTip,
				valueProvider,
				FontSizePropertyName,
				DefaultFontSizes);

			horizontalAlignmentProperty = new DefaultedViewModelProperty<System.Windows.HorizontalAlignment>(
				HorizontalAlignmentPropertyName,
				textSettings.HorizontalAlignmentProperty,
				Resources.HorizontalAlignmentPhrase,
				Resources.HorizontalAlignmentToolTip,
				valueProvider,
				HorizontalAlignmentPropertyName,
				HorizontalAligments);

			boldProperty = new DefaultedViewModelProperty<bool>(BoldPropertyName, textSettings.BoldProperty, Resources.BoldPhrase, Resources.BoldToolTip, valueProvider, BoldPropertyName);
			italicProperty = new DefaultedViewModelProperty<bool>(ItalicPropertyName, textSettings.ItalicProperty, Resources.ItalicPhrase, Resources.ItalicToolTip, valueProvider, ItalicPropertyName);
			underlinedProperty = new DefaultedViewModelProperty<bool>(UnderlinedPropertyName, textSettings.UnderlinedProperty, Resources.UnderlinedPhrase, Resources.UnderlinedToolTip, valueProvider, UnderlinedPropertyName);
		} 
		#endregion

		#region Properties
		public DefaultedViewModelProperty<string> FontFamily { get { return fontFamilyProperty; } }

		public DefaultedViewModelProperty<double> FontSize { get { return fontSizeProperty; } }

		public DefaultedViewModelProperty<System.Windows.HorizontalAlignment> HorizontalAlignment { get { return horizontalAlignmentProperty; } }

		public DefaultedViewModelProperty<bool> Bold { get { return boldProperty; } }

		public DefaultedViewModelProperty<bool> Italic { get { return italicProperty; } }

		public DefaultedViewModelProperty<bool> Underlined { get { return underlinedProperty; } }

		public bool SettingsEnabled
		{
			get { return settingsEditEnabled; }
			set
			{
				settingsEditEnabled = value;
				// The notification uses the public name SettingsEnabled, not the backing field's
				// name, and is raised even when the value is unchanged.
				RaisePropertyChangedEvent("SettingsEnabled");
			}
		}
		#endregion

		#region Methods
		public void SaveChanges()
		{
			fontFamilyProperty.SaveChanges();
			fontSizeProperty.SaveChanges();
			horizontalAlignmentProperty.SaveChanges();
			boldProperty.SaveChanges();
			italicProperty.SaveChanges();
			underlinedProperty.SaveChanges();
		}
		public bool IsChanged()
		{
			// Evaluation stops at the first property that reports a change, so the properties
			// after it are not queried.
			return fontFamilyProperty.IsChanged() || fontSizeProperty.IsChanged() || horizontalAlignmentProperty.IsChanged() || boldProperty.IsChanged() || italicProperty.IsChanged() || underlinedProperty.IsChanged();
		}

		public void ResetIsChanged()
		{
			fontFamilyProperty.ResetIsChanged();
			fontSizeProperty.ResetIsChanged();
			horizontalAlignmentProperty.ResetIsChanged();
			boldProperty.ResetIsChanged();
			italicProperty.ResetIsChanged();
			underlinedProperty.ResetIsChanged();
		}
		public override void Dispose()
		{
			// The base view model is disposed first, then the six properties, and the choice lists
			// are emptied last.
			base.Dispose();
			fontFamilyProperty.Dispose();
			fontSizeProperty.Dispose();
			horizontalAlignmentProperty.Dispose();
			boldProperty.Dispose();
			italicProperty.Dispose();
			underlinedProperty.Dispose();

			DefaultFontSizes.Clear();
			HorizontalAligments.Clear();
		} 
		#endregion
	}
}
