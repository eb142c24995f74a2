/*
 * Backs a dialog for editing the two edges of the speech banana overlay, each a fixed grid of
 * twelve frequency and intensity rows. The constructor builds one SpeechBananaPointEditors for the
 * top edge and one for the bottom from the configured points. The view edits the text of the
 * editor items, and OnLostFocus raises any frequency typed below 125 to 125. Ok converts each edge
 * back to points, stores both in the configuration and then sets CompletionStatus to true. Cancel
 * only sets it to false. Default replaces both grids with ones built from the default edges, and
 * nothing is written until Ok.
 */
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Ixtador.Wpf.Behaviors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen
{
    public class SpeechBananaOverlayConfigurationViewModel : ViewModel, ILostFocus
    {
        #region Private/Protected Static Data Members
        private static readonly Type ClassType = typeof(SpeechBananaOverlayConfigurationViewModel);
        #endregion
            
        #region Public Static Data Members
        public static readonly string OkPhrase = Resources.Ok;
        public static readonly string CancelPhrase = Resources.CancelPhrase;
        public static readonly string TopEdgePhrase = Resources.TopEdgePhrase;
        public static readonly string BottomEdgePhrase = Resources.BottomEdgePhrase;
        public static readonly string HzPhrase = Resources.HzPhrase;
        public static readonly string DbPhrase = Resources.DbPhrase;
        public static readonly string HzToolTipPhrase = Resources.HertzPhrase;
        public static readonly string DbToolTipPhrase = Resources.DecibelPhrase;
        public static readonly string DefaultPhrase = Resources.DefaultPhrase;

        /// <summary>
        /// These names come from lambdas so they stay in step with the getters they describe.
        /// </summary>
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
        public static readonly string TopEdgePropertyName = GetPropertyName(x => x.TopEdge);
        public static readonly string BottomEdgePropertyName = GetPropertyName(x => x.BottomEdge);
        #endregion

        #region Commands
            /// <summary>
            /// Bound per class in the constructor and reached from the view through command
            /// routing.
            /// </summary>
            public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
            public static readonly RoutedUICommand OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
            public static readonly RoutedUICommand DefaultCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Default");
        #endregion

        #region Private Data Members
        /// <summary>
        /// The factory receives OnPropertyChangedEvent, so properties created through it can report
        /// changes, and it is disposed in Dispose.
        /// </summary>
        private ViewModelPropertyFactory<CounselConfigurationViewModel> propertyFactory;
        private readonly IAudiometryConfiguration audiometryConfiguration;
        private readonly Property<bool?> completionStatusProperty;
        private readonly Property<SpeechBananaPointEditors> topEdgeProperty;
        private readonly Property<SpeechBananaPointEditors> bottomEdgeProperty;
        #endregion

        //********************************************************************
        #region Constructors
        //********************************************************************
        public SpeechBananaOverlayConfigurationViewModel(IAudiometryConfiguration configuration)
        {
            audiometryConfiguration = ArgumentUtil.VerifyMandatoryArgument(configuration, nameof(configuration));
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);
            RegisterClassCommandBinding( ClassType, DefaultCommand, DefaultExecuted );
            propertyFactory = new ViewModelPropertyFactory<CounselConfigurationViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
            // Each edge gets its own editor grid, filled from the configured points for that edge.
            propertyFactory.CreateProperty(TopEdgePropertyName, out topEdgeProperty, new SpeechBananaPointEditors(audiometryConfiguration.SpeechBananaTopEdgePoints));
            propertyFactory.CreateProperty(BottomEdgePropertyName, out bottomEdgeProperty, new SpeechBananaPointEditors(audiometryConfiguration.SpeechBananaBottomEdgePoints));
        }
        #endregion

        //********************************************************************
        #region Public Properties
        //********************************************************************
        public bool? CompletionStatus
        {
            get { return completionStatusProperty.Value; }
        }

        public SpeechBananaPointEditors TopEdge
        {
            get { return topEdgeProperty.Value; }
        }
        public SpeechBananaPointEditors BottomEdge
        {
            get { return bottomEdgeProperty.Value; }
        }
        #endregion

        //********************************************************************
        #region Private Methods
        //********************************************************************
        private static string GetPropertyName(Expression<Func<SpeechBananaOverlayConfigurationViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Edits are abandoned simply by never copying them into the configuration.
            completionStatusProperty.Value = false;
        }

        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Both edges are written before completion is signalled, so observers of
            // CompletionStatus see the configuration already updated.
            audiometryConfiguration.SpeechBananaTopEdgePoints = topEdgeProperty.Value.CreateSpeechBananaPoints();
            audiometryConfiguration.SpeechBananaBottomEdgePoints = bottomEdgeProperty.Value.CreateSpeechBananaPoints();
            completionStatusProperty.Value = true;
        }

        private void DefaultExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // New grids replace the old ones so the view rebinds. Empty default rows are padded
            // just as in the constructor.
            bottomEdgeProperty.Value = new SpeechBananaPointEditors(audiometryConfiguration.DefaultSpeechBananaBottomEdgePoints);
            topEdgeProperty.Value = new SpeechBananaPointEditors(audiometryConfiguration.DefaultSpeechBananaTopEdgePoints);
        }

        public void OnLostFocus()
        {
            for( int i = 0; i < TopEdge.Count; i++ )
            {
                double result;
                // Non-numeric text is left alone, and "60" becomes "125". With the 12000 cap in
                // the setter, a numeric frequency stays within 125 to 12000.
                if (TopEdge[i].Frequency != null && double.TryParse(TopEdge[i].Frequency, out result) && result < 125)
                    TopEdge[i].Frequency = "125";
            }
            for( int i = 0; i < BottomEdge.Count; i++ )
            {
                double result;
                if (BottomEdge[i].Frequency != null && double.TryParse(BottomEdge[i].Frequency, out result) && result < 125)
                    BottomEdge[i].Frequency = "125";
            }
        }
        #endregion

        //********************************************************************
        #region Overrides
        //********************************************************************
        public override void Dispose()
        {
            // Clamping runs once more before teardown, so a value still below 125 in the focused
            // field when the dialog closes is raised first.
            OnLostFocus();
            base.Dispose();
            propertyFactory.Dispose();
        }
        #endregion

        #region SpeechBananaPointEditors Class
        /// <summary>
        /// Always holds exactly twelve editors, filled or empty, so the view can show a fixed grid.
        /// </summary>
        public class SpeechBananaPointEditors
        {
            private const int MaximumPointCount = 12;
            private readonly List<SpeechBananaPointEditor> bananaPoints = new List<SpeechBananaPointEditor>();

            public SpeechBananaPointEditors(IEnumerable<ISpeechBananaPoint> speechBananaPoints)
            {
                if (speechBananaPoints == null)
                {
                    // A null source is treated as empty, which yields twelve blank rows.
                    speechBananaPoints = new List<ISpeechBananaPoint>();
                }
                // Only the first twelve points are used. Five points give five filled rows plus
                // seven blank ones; fifteen points give twelve rows, and the last three are
                // dropped.
                int numberOfPointsToAdd = Math.Min(speechBananaPoints.Count(), MaximumPointCount);
                foreach (var bananaPoint in speechBananaPoints.Take(numberOfPointsToAdd))
                {
                    bananaPoints.Add(new SpeechBananaPointEditor(bananaPoint));
                }
                for (int i = 0; i < MaximumPointCount - numberOfPointsToAdd; i++)
                {
                    bananaPoints.Add(new SpeechBananaPointEditor());
                }
            }

            public SpeechBananaPointEditor this[int index]
            {
                // Count is always twelve, so this returns null only for indexes outside 0 to 11.
                get { return index >= 0 && index < MaximumPointCount ? bananaPoints[index] : null; }
            }

            public int Count { get { return bananaPoints.Count; } }

            /// <summary>
            /// Blank or half-filled rows give null from CreateSpeechBananaPoint and are passed to
            /// AddIfNotNull, so only complete rows come back. Twelve rows with three complete give
            /// a list of three.
            /// </summary>
            public List<ISpeechBananaPoint> CreateSpeechBananaPoints()
            {
                List<ISpeechBananaPoint> speechBananaPoints = new List<ISpeechBananaPoint>();
                foreach (var bananaPoint in bananaPoints)
                {
                    speechBananaPoints.AddIfNotNull(bananaPoint.CreateSpeechBananaPoint());
                }
                return speechBananaPoints;
            }
            
            /// <summary>
            /// Keeps the values as typed objects and converts them to and from text for binding.
            /// </summary>
            public class SpeechBananaPointEditor : INotifyPropertyChanged
            {
                private Hertz frequency;
                private Decibel intensity;

                public SpeechBananaPointEditor(ISpeechBananaPoint speechBananaPoint = null)
                {
                    // Without a source point the editor starts with no frequency or intensity,
                    // which is what padding rows need.
                    if( speechBananaPoint == null ) 
                    {
                        return;
                    }
                    frequency = speechBananaPoint.Frequency;
                    intensity = speechBananaPoint.Intensity;
                }

                public string Intensity
                {
                    get { return Decibel.FormatUnadorned(intensity); }
                    // No PropertyChanged is raised here, unlike Frequency.
                    set { intensity = Decibel.Convert(value); }
                }                
                public string Frequency 
                { 
                    get { return Hertz.FormatUnadorned(frequency); }
                    set 
                    { 
                        frequency = Hertz.Convert(value);
                        // Values above 12000 are capped. For example "20000" is stored as 12000.
                        if (frequency != null && frequency > 12000)
                        {
                            frequency = Hertz.Convert(12000.ToString());
                        }                        
                        // The event fires after conversion and capping, so the view shows the
                        // clamped value, including the 125 set by OnLostFocus.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Frequency)));
                    }
                }

                public event PropertyChangedEventHandler PropertyChanged;

                public SpeechBananaPoint CreateSpeechBananaPoint()
                {
                    // A row needs both values to become a point; otherwise null marks it to be
                    // skipped.
                    if (frequency == null || intensity == null)
                    {
                        return null;
                    }
                    return new SpeechBananaPoint(frequency, intensity);
                }
            }
        }
        #endregion
    }
}
