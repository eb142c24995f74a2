using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.SyriTra.Converters;
using ValbeLia.SyriTra.Properties;
using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Model.Components
{
    /// <summary>
    /// Standard <see cref="ComponentType{TInstanceType}"/> for an ambient noise table.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class AmbientComponentType : ComponentType<AmbientComponentType>
    {
        /// <summary>
        /// The label and default header are the resource AmbientNoisePhrase, not one named after the type.
        /// </summary>
        public AmbientComponentType()
        {
            Label = DefaultHeader = Resources.AmbientNoisePhrase;
        }

        /// <summary>
        /// Default visual factory for this component.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory =
            (dataprovider) =>
            {
                // Each call builds a new view model over a fresh default AmbientTableConfiguration
                // with the supplied data provider. The visual therefore shows default table
                // settings, not those of any placed component.
                var viewModel = new AmbientComponentViewModel(new AmbientTableConfiguration(), dataprovider);
                return new AmbientComponentView() { Content = viewModel };
            };

    }
}
