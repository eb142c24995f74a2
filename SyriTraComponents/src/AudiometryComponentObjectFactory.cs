/*
 * Pairs string keys with constructor delegates for a fixed set of component, configuration and
 * options types, handing each pair to the inherited ObjectFactory through Add. The class is
 * exported to MEF under the IObjectFactory contract. Its constructor calls Initialize, so every
 * registration happens while the instance is being built. Every key equals its type argument's
 * simple name, and every delegate passes its objectSource argument unchanged to that type's
 * one-argument constructor. The class declares no fields of its own.
 */
using ValbeLia.SyriTra.Model.Components;
using ValbeLia.SyriTra.Model.Configuration;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model;
using System.ComponentModel.Composition;

namespace ValbeLia.SyriTra
{
    /// <summary>
    /// The Export attribute lets a MEF composition container discover this class and supply it
    /// wherever an IObjectFactory is imported. Without it, MEF would not offer this factory as an
    /// IObjectFactory.
    /// </summary>
    [Export(typeof(IObjectFactory))]
    public class AudiometryComponentObjectFactory : ObjectFactory
    {
        /// <summary>
        /// With no importing constructor marked, MEF creates exported parts through a public
        /// parameterless constructor, so this signature must stay parameterless for composition to
        /// build the factory.
        /// </summary>
        public AudiometryComponentObjectFactory()
        {
            // Because registration runs inside the constructor, the entries exist before any
            // caller receives the instance. Moving this call out would leave a newly composed
            // factory without these registrations.
            Initialize();
        }

        /// <summary>
        /// Each line supplies three things: a type argument, a key string and a lambda that builds
        /// a new instance from the given objectSource. The lambdas capture nothing, so each
        /// invocation creates an independent object and keeps no reference to this factory.
        /// </summary>
        private void Initialize()
        {
            // To add a type, follow the same pattern: spell the key exactly as the class name, as
            // every existing entry does. The class also needs an accessible constructor that
            // accepts the objectSource value the lambda passes in.
            Add<AudiogramComponent>("AudiogramComponent", (objectSource) => new AudiogramComponent(objectSource));
            Add<AudiogramConfiguration>("AudiogramConfiguration", (objectSource) => new AudiogramConfiguration(objectSource));
            Add<AudiogramOptions>("AudiogramOptions", (objectSource) => new AudiogramOptions(objectSource));
            Add<AudiogramOverlayOptions>("AudiogramOverlayOptions", (objectSource) => new AudiogramOverlayOptions(objectSource));
            Add<AudiogramHistoricalOptions>("AudiogramHistoricalOptions", (objectSource) => new AudiogramHistoricalOptions(objectSource));
            Add<AudiogramTableComponent>("AudiogramTableComponent", (objectSource) => new AudiogramTableComponent(objectSource));
            Add<AudiogramTableConfiguration>("AudiogramTableConfiguration", (objectSource) => new AudiogramTableConfiguration(objectSource));
            Add<AudiogramTableOptions>("AudiogramTableOptions", (objectSource) => new AudiogramTableOptions(objectSource));
            Add<AudiometrySymbolsComponent>("AudiometrySymbolsComponent", (objectSource) => new AudiometrySymbolsComponent(objectSource));
            Add<AudiometryLegendConfiguration>("AudiometryLegendConfiguration", (objectSource) => new AudiometryLegendConfiguration(objectSource));
            Add<AudiometryLegendOptions>("AudiometryLegendOptions", (objectSource) => new AudiometryLegendOptions(objectSource));
            Add<SpeechAudiogramComponent>("SpeechAudiogramComponent", (objectSource) => new SpeechAudiogramComponent(objectSource));
            Add<SpeechAudiogramConfiguration>("SpeechAudiogramConfiguration", (objectSource) => new SpeechAudiogramConfiguration(objectSource));
            Add<QuickSinComponent>("QuickSinComponent", (objectSource) => new QuickSinComponent(objectSource));
            Add<QuickSinConfiguration>("QuickSinConfiguration", (objectSource) => new QuickSinConfiguration(objectSource));
            Add<BkbSinComponent>("BkbSinComponent", (objectSource) => new BkbSinComponent(objectSource));
            Add<BkbSinConfiguration>("BkbSinConfiguration", (objectSource) => new BkbSinConfiguration(objectSource));
            Add<ACTTestComponent>("ACTTestComponent", (objectSource) => new ACTTestComponent(objectSource));
            Add<ACTTestConfiguration>("ACTTestConfiguration", (objectSource) => new ACTTestConfiguration(objectSource));
            Add<StengerComponent>("StengerComponent", (objectSource) => new StengerComponent(objectSource));
            Add<StengerConfiguration>("StengerConfiguration", (objectSource) => new StengerConfiguration(objectSource));
            // SpeechRolloverResultsComponent is registered on its own. The SpeechTableResults
            // group that follows has separate component, configuration and options entries.
            Add<SpeechRolloverResultsComponent>("SpeechRolloverResultsComponent", (objectSource) => new SpeechRolloverResultsComponent(objectSource));
            Add<SpeechTableResultsComponent>("SpeechTableResultsComponent", (objectSource) => new SpeechTableResultsComponent(objectSource));
            Add<SpeechTableResultsConfiguration>("SpeechTableResultsConfiguration", (objectSource) => new SpeechTableResultsConfiguration(objectSource));
            Add<SpeechTableOptions>("SpeechTableOptions", (objectSource) => new SpeechTableOptions(objectSource));
            Add<AudiometryTestInformationComponent>("AudiometryTestInformationComponent", (objectSource) => new AudiometryTestInformationComponent(objectSource));
            Add<ShowLabelsOptions>("ShowLabelsOptions", (objectSource) => new ShowLabelsOptions(objectSource));
            Add<AmclassTableComponent>("AmclassTableComponent", (objectSource) => new AmclassTableComponent(objectSource));
            Add<AmclassTableConfiguration>("AmclassTableConfiguration", (objectSource) => new AmclassTableConfiguration(objectSource));
            Add<AmbientNoiseComponent>("AmbientNoiseComponent", (objectSource) => new AmbientNoiseComponent(objectSource));
            Add<AmbientTableConfiguration>("AmbientTableConfiguration", (objectSource) => new AmbientTableConfiguration(objectSource));
            Add<AmbientTableOptions>("AmbientTableOptions", (objectSource) => new AmbientTableOptions(objectSource));
            Add<AmtasQualityIndicatorsComponent>("AmtasQualityIndicatorsComponent", (objectSource) => new AmtasQualityIndicatorsComponent(objectSource));
            Add<AmtasQualityIndicatorsConfiguration>("AmtasQualityIndicatorsConfiguration", (objectSource) => new AmtasQualityIndicatorsConfiguration(objectSource));
            Add<AmtasQualityIndicatorOptions>("AmtasQualityIndicatorOptions", (objectSource) => new AmtasQualityIndicatorOptions(objectSource));
            Add<ScreeningHearingRangeTableComponent>("ScreeningHearingRangeTableComponent", (objectSource) => new ScreeningHearingRangeTableComponent(objectSource));
            Add<ScreeningHearingRangeTableConfiguration>("ScreeningHearingRangeTableConfiguration", (objectSource) => new ScreeningHearingRangeTableConfiguration(objectSource));
            Add<ScreeningTestDetailsTableComponent>("ScreeningTestDetailsTableComponent", (objectSource) => new ScreeningTestDetailsTableComponent(objectSource));
            Add<ScreeningTestDetailsTableConfiguration>("ScreeningTestDetailsTableConfiguration", (objectSource) => new ScreeningTestDetailsTableConfiguration(objectSource));
            Add<ScreeningFrequencyResponseTableComponent>("ScreeningFrequencyResponseTableComponent", (objectSource) => new ScreeningFrequencyResponseTableComponent(objectSource));
            // Every key in this list is distinct, so no two registrations in this factory share a
            // key.
            Add<ScreeningFrequencyResponseTableConfiguration>("ScreeningFrequencyResponseTableConfiguration", (objectSource) => new ScreeningFrequencyResponseTableConfiguration(objectSource));
        }
    }
}
