using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using EvnoVik;

namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Converts a symbol name to a path resource style.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Style))]
    public class SymbolNameToPathStyleConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="SymbolAddition"/> style name should translate to a <see cref="Style"/>,  otherwise, false.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the <see cref="SymbolAddition"/> style name should translate to a <see cref="Style"/>; otherwise, false.
        /// </value>
        public bool UseSymbolAddition { get; set; }

        /// <summary>
        /// Gets or sets the resource resolver.
        /// </summary>
        /// <value>
        /// The resource resolver.
        /// </value>
        public IApplicationResourceResolver ResourceResolver { get; set; } = new ApplicationResourceResolver();

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="ArgumentNullException">value</exception>
        /// <exception cref="ArgumentException">Expected value of type string;value</exception>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In addition mode a null or non-string value yields no style instead of throwing.
            if (UseSymbolAddition)
            {
                if (value == null)
                {
                    return null;
                }

                return ResourceResolver.TryFindResource(value as string);
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var resourceName = value as string;
            if (resourceName == null)
            {
                throw new ArgumentException(@"Expected value of type string", nameof(value));
            }

            // Lookup order: the regional variant first, then the plain name, then the default icon
            // template.
            return GetInternationalSymbol(resourceName) ??
                ResourceResolver.TryFindResource(resourceName) ??
                ResourceResolver.TryFindResource("DefaultAudiogramIconTemplate");

        }

        /// <summary>
        /// Converts the value back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>System.Object.</returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the international symbol if it exists, otherwise null
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <returns>System.Object.</returns>
        private object GetInternationalSymbol(string resourceName)
        {
            string symbol = null;

            // The first matching flag wins; the Default set adds no suffix, so only the plain name
            // is tried. For example, "AcLeft" under the UK set looks up "AcLeft_UK".
            if (SymbolImages.SymbolSet.IsAustraliaSet)
            {
                symbol = resourceName + @"_Australia";
            }
            else if (SymbolImages.SymbolSet.IsChinaSet)
            {
                symbol = resourceName + @"_China";
            }
            else if (SymbolImages.SymbolSet.IsHongKongSet)
            {
                symbol = resourceName + @"_HongKong";
            }
            else if (SymbolImages.SymbolSet.IsUKSet)
            {
                symbol = resourceName + @"_UK";
            }
            else if (SymbolImages.SymbolSet.IsIsraelSet)
            {
                symbol = resourceName + @"_Israel";
            }

            if (symbol != null)
            {
                return ResourceResolver.TryFindResource(symbol);
            }

            return null;
        }
    }
}
