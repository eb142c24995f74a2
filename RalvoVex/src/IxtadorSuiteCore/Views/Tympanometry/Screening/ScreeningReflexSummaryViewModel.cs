/*
 * Builds the ipsilateral and contralateral reflex lists shown in the screening reflex pane from
 * one screening tympanometry test. UpdateData clears both lists, sends each reflex of the test
 * into one or both lists by its stimulus ear status, pads each list with "Off" placeholders up to
 * four entries, sorts them and raises change notifications for both. The constructor creates the
 * backing properties with empty lists and then calls UpdateData(null), so the pane starts with
 * placeholders only. Ear follows the configuration's Layout through a holder subscription, and
 * Dispose releases the holder and the property factory.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening
{
    /// <summary>
    /// Screening reflex view model handles logic for displaying data in the screening reflex pane.
    /// </summary>
    public class ScreeningReflexSummaryViewModel : ViewModel
    {
        /// <summary>
        /// Used only by UpdateData's catch block.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Resolved once from the property expressions and used both to create the backing
        /// properties and to raise their change events.
        /// </summary>
        public static readonly string TympanometryTestPropertyName =
            GetPropertyName(x => x.TympanometryTest);

        public static readonly string IpsilateralTestPropertyName =
            GetPropertyName(x => x.IpsilateralTests);

        public static readonly string ContralateralTestPropertyName =
            GetPropertyName(x => x.ContralateralTests);

        /// <summary>
        /// Wraps the configuration passed in; its Layout subscription is what keeps Ear current
        /// after construction.
        /// </summary>
        private readonly PrincipalHolder<ScreeningConfiguration> configurationHolder;
        private readonly PropertyFactory<TympanometryDetailViewModel> propertyFactory;
        private readonly Property<ScreeningTympanometry> tympanometryTestProperty;
        private readonly Property<List<ScreenerReflexData>> ipsilateralTestsProperty;
        private readonly Property<List<ScreenerReflexData>> contralateralTestsProperty;
        

        /// <summary>
        /// Max number of stimuli that can be displayed on screening view at once
        /// </summary>
        private const int MaximumDisplayedStimuli = 4;

        public ScreeningReflexSummaryViewModel(ScreeningConfiguration configuration)
        {
            configurationHolder = new PrincipalHolder<ScreeningConfiguration>(configuration);
            // Ear's own setter raises nothing, so this callback is where the Ear change
            // notification comes from.
            configurationHolder.Add(p => p.Layout, (c, d) =>
            {
                Ear = configurationHolder.Principal.Layout;
                RaisePropertyChangedEvent(GetPropertyName(x => x.Ear));
            });
            // Ear is taken from the layout here, at construction, and again whenever the layout changes.
            Ear = configurationHolder.Principal.Layout;
            
            propertyFactory = new PropertyFactory<TympanometryDetailViewModel>();

            propertyFactory.CreateProperty(TympanometryTestPropertyName, out tympanometryTestProperty);
            // UpdateData clears and refills these same list instances in place instead of
            // assigning new ones.
            propertyFactory.CreateProperty(IpsilateralTestPropertyName, out ipsilateralTestsProperty, new List<ScreenerReflexData>());
            propertyFactory.CreateProperty(ContralateralTestPropertyName, out contralateralTestsProperty, new List<ScreenerReflexData>());
            
            ReflexPhraseDisplay = true;

            // With null, both lists end up holding only placeholder records for the first ranked
            // stimuli.
            UpdateData(null);
        }

        /// <summary>
        /// Ear information drives which tests placed in which displayed
        /// records
        /// </summary>
        public Ear Ear { get; set; }

        /// <summary>
        /// Set of all ipsilateral reflex data
        /// </summary>
        public List<ScreenerReflexData> IpsilateralTests
        {
            get { return ipsilateralTestsProperty.Value; }
        }

        /// <summary>
        /// Set of all contralateral reflex data
        /// </summary>
        public List<ScreenerReflexData> ContralateralTests
        {
            get { return contralateralTestsProperty.Value; }
        }

        /// <summary>
        /// Keep a reference to the screening test
        /// </summary>
        public ScreeningTympanometry TympanometryTest
        {
            get { return tympanometryTestProperty.Value; }
        }

        
        public bool ReflexPhraseDisplay { get; set; }

        /// <summary>
        /// Updates reflex information with most current
        /// test data
        /// </summary>
        public void UpdateData(ScreeningTympanometry tympanometry)
        {
            try
            {
                ipsilateralTestsProperty.Value.Clear();
                contralateralTestsProperty.Value.Clear();

                if (tympanometry != null)
                {
                    // Each reflex object of the test is changed in place: it gets the test's Ear
                    // and ContralateralEarSide before it is routed.
                    foreach (var screeningReflex in tympanometry.ScreeningReflexs)
                    {
                        screeningReflex.Ear = tympanometry.Ear;
                        screeningReflex.ContralateralEarSide = tympanometry.ContralateralEarSide;

                        // A reflex whose status is none of the three checked values is added to
                        // neither list.
                        if (Equals(screeningReflex.StimulusEarStatus, ScreeningStimulusEarStatus.Ipsilateral))
                        {
                            ipsilateralTestsProperty.Value.Add(screeningReflex);
                        }
                        else if (Equals(screeningReflex.StimulusEarStatus, ScreeningStimulusEarStatus.Contralateral))
                        {
                            // Only contralateral-only reflexes get Foreground set here;
                            // IpsiAndContralateral entries keep whatever Foreground they already
                            // had.
                            screeningReflex.Foreground = screeningReflex.GetForegroundBrush();
                            contralateralTestsProperty.Value.Add(screeningReflex);
                        }
                        else if (Equals(screeningReflex.StimulusEarStatus, ScreeningStimulusEarStatus.IpsiAndContralateral))
                        {
                            // The same object goes into both lists, so a change to it shows in
                            // both panes.
                            ipsilateralTestsProperty.Value.Add(screeningReflex);
                            contralateralTestsProperty.Value.Add(screeningReflex);
                        }
                    }
                }

                // Padding runs before sorting so placeholders are ordered together with the real
                // records.
                AddEmptyStimuliRecords();

                ipsilateralTestsProperty.Value.Sort();
                contralateralTestsProperty.Value.Sort();
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so the lists may be left partly filled.
                Logger.Error(e);
            }
            finally
            {
                // Runs even after an exception, so the view always re-reads both lists.
                RaisePropertyChangedEvent(IpsilateralTestPropertyName);
                RaisePropertyChangedEvent(ContralateralTestPropertyName);
            }
        }

        /// <summary>
        /// Checks for any empty slots that are required to be populated.
        /// If an empty slot is found, it inserts an empty stimulus data point with the EarStimulusStatus set to Off
        /// </summary>
        private void AddEmptyStimuliRecords()
        {
            var frequencyRankingOrder = new List<Stimulus>(Stimulus.ScreenerValuesInRankOrder);

            // The loop ends only when the list holds four entries, taking stimuli in rank order
            // and skipping any already present; the ranking must therefore hold enough stimuli not
            // yet in the list. Example: with reflexes at the 2nd and 4th ranked stimuli, i=0 adds
            // the 1st (count 3), i=1 skips the 2nd, and i=2 adds the 3rd (count 4).
            for (var i = 0; ipsilateralTestsProperty.Value.Count < MaximumDisplayedStimuli;)
            {
                var stimulusToAdd = frequencyRankingOrder[i];

                // Presence is decided by ReflexFrequency equality alone.
                if (ipsilateralTestsProperty.Value.FirstOrDefault(x => x.ReflexFrequency.Equals(stimulusToAdd)) == null)
                {
                    ipsilateralTestsProperty.Value.Add(new ScreenerReflexData
                    {
                        ReflexFrequency = stimulusToAdd,
                        StimulusEarStatus = ScreeningStimulusEarStatus.Off
                    });
                }

                i++;
            }

            // Same padding for the contralateral list, done independently of the ipsilateral one.
            for (var i = 0; contralateralTestsProperty.Value.Count < MaximumDisplayedStimuli;)
            {
                var stimulusToAdd = frequencyRankingOrder[i];

                if (contralateralTestsProperty.Value.FirstOrDefault(x => x.ReflexFrequency.Equals(stimulusToAdd)) == null)
                {
                    contralateralTestsProperty.Value.Add(new ScreenerReflexData
                    {
                        ReflexFrequency = stimulusToAdd,
                        StimulusEarStatus = ScreeningStimulusEarStatus.Off
                    });
                }

                i++;
            }
        }

        public static string GetPropertyName(Expression<Func<ScreeningReflexSummaryViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<ScreeningReflexSummaryViewModel>(propertyExpression);
        }

        public override void Dispose()
        {
            base.Dispose();
            configurationHolder.Dispose();
            propertyFactory.Dispose();
        }
    }
}
