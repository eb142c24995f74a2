/*
 * Backs a dialog for editing where each phoneme appears on an audiometry overlay, kept as a
 * frequency and intensity pair per phoneme. The constructor builds a PhonemePointEditors
 * collection from the audiometry configuration. The view edits the text of the PhonemePointEditor
 * items, and OnLostFocus raises any frequency typed below 125 to 125. The Ok command writes the
 * complete points back to the configuration and then sets CompletionStatus to true. Cancel only
 * sets CompletionStatus to false. Default swaps in a fresh collection built from the default
 * points, and nothing reaches the configuration until Ok runs.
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
using System.Linq.Expressions;
using System.Windows.Input;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen
{
    public class PhonemesOverlayConfigurationViewModel : ViewModel, ILostFocus
    {
        #region Private/Protected Static Data Members
        private static readonly Type ClassType = typeof(PhonemesOverlayConfigurationViewModel);
        #endregion
            
        #region Public Static Data Members
        public static readonly string HzPhrase = Resources.HzPhrase;
        public static readonly string DbPhrase = Resources.DbPhrase;
        public static readonly string HzToolTipPhrase = Resources.HertzPhrase;
        public static readonly string DbToolTipPhrase = Resources.DecibelPhrase;
        public static readonly string OkPhrase = Resources.Ok;        
        public static readonly string CancelPhrase = Resources.CancelPhrase;
        public static readonly string PhonemeOverlayPhrase = Resources.PhonemeOverlayPhrase;
        public static readonly string DefaultPhrase = Resources.DefaultPhrase;

        /// <summary>
        /// Taking the name from a lambda keeps the registered property name in step with the getter
        /// if the getter is renamed.
        /// </summary>
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
        public static readonly string PhonemePointsPropertyName = GetPropertyName(x => x.PhonemePoints);
        #endregion

        #region Commands
            /// <summary>
            /// These routed commands are bound once per class in the constructor, so the view's
            /// buttons reach the handlers below through command routing.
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
        private readonly Property<PhonemePointEditors> phonemePointsProperty;
        #endregion

        //********************************************************************
        #region Constructors
        //********************************************************************
        public PhonemesOverlayConfigurationViewModel(IAudiometryConfiguration configuration)
        {
            // Both the Default command and the editors read from and write to this configuration,
            // so a null argument is rejected here.
            audiometryConfiguration = ArgumentUtil.VerifyMandatoryArgument(configuration, nameof(configuration));
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);
            RegisterClassCommandBinding(ClassType, DefaultCommand, DefaultExecuted);
            propertyFactory = new ViewModelPropertyFactory<CounselConfigurationViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
            // The initial editors reflect the configured points, not the defaults.
            propertyFactory.CreateProperty(PhonemePointsPropertyName, out phonemePointsProperty, new PhonemePointEditors(configuration));
        }
        #endregion

        //********************************************************************
        #region Public Properties
        //********************************************************************
        public bool? CompletionStatus
        {
            get { return completionStatusProperty.Value; }
        }

        public PhonemePointEditors PhonemePoints
        {
            get { return phonemePointsProperty.Value; }
        }
        #endregion

        //********************************************************************
        #region Private Methods
        //********************************************************************
        private static string GetPropertyName(Expression<Func<PhonemesOverlayConfigurationViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel discards edits by doing nothing to the configuration; the caller only sees
            // false.
            completionStatusProperty.Value = false;
        }

        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Saving comes before the status change, so anything reacting to CompletionStatus
            // becoming true already finds the configuration updated.
            phonemePointsProperty.Value.SavePhonemePointsToConfiguration();
            completionStatusProperty.Value = true;
        }

        private void DefaultExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The whole collection is replaced rather than edited in place, so the view rebinds to
            // new editors. The configuration stays unchanged until Ok.
            phonemePointsProperty.Value = new PhonemePointEditors(audiometryConfiguration, true);
        }

        public void OnLostFocus()
        {
            for (int i = 0; i < PhonemePoints.Count; i++)
            {
                double result;
                // Text that does not parse as a number is left as typed. For example "80" becomes
                // "125" and "abc" is untouched. Together with the 12000 cap in the setter, a
                // numeric frequency ends up within 125 to 12000.
                if (PhonemePoints[i].Frequency != null && double.TryParse(PhonemePoints[i].Frequency, out result) && result < 125)
                    PhonemePoints[i].Frequency = "125";
            }
        }
        #endregion

        //********************************************************************
        #region Overrides
        //********************************************************************
        public override void Dispose()
        {
            base.Dispose();
            // The factory is disposed after the base, which releases the command and property
            // plumbing it served.
            propertyFactory.Dispose();
        }
        #endregion

        #region PhonemePointEditors Class
        /// <summary>
        /// Holds one editor per default phoneme, in the default points' frequency and intensity
        /// order, so the grid's rows are fixed by the defaults and not by what was saved.
        /// </summary>
        public class PhonemePointEditors : IDisposable
        {
            private const int MaximumPointCount = 26;
            private readonly IAudiometryConfiguration audiometryConfiguration;
            private readonly List<PhonemePointEditor> phonePointEditors = new List<PhonemePointEditor>();

            public PhonemePointEditors(IAudiometryConfiguration configuration, bool useDefaultPhonemePoints = false)
            {
                // The configuration is kept because SavePhonemePointsToConfiguration writes back
                // to it.
                audiometryConfiguration = ArgumentUtil.VerifyMandatoryArgument(configuration, nameof(configuration));
                List<IPhonemePoint> phonemePoints = new List<IPhonemePoint>();
                // With useDefaultPhonemePoints both sources below are the defaults, so every
                // default phoneme finds its own point and the editors show the default values.
                var points = !useDefaultPhonemePoints ?
                    audiometryConfiguration.PhonemePoints :
                    audiometryConfiguration.DefaultPhonemePoints;
                if (points != null)
                {
                    phonemePoints.AddRange(points);
                }

                // After this sort, FindIndex picks the lowest-sorting saved point when a phoneme
                // appears more than once.
                phonemePoints.Sort(PhonemePoint.FrequencyIntensityComparer);
                List<IPhonemePoint> keys = new List<IPhonemePoint>(audiometryConfiguration.DefaultPhonemePoints);
                keys.Sort(PhonemePoint.FrequencyIntensityComparer);

                foreach (var key in keys)
                {
                    // A saved point matches a default only by phoneme text. Saved points whose
                    // phoneme is absent from the defaults never get an editor, so the next save
                    // drops them.
                    int index = phonemePoints.FindIndex(x => x.Phoneme.Equals(key.Phoneme));
                    if (index < 0)
                    {
                        // A default phoneme with no saved point gets an editor with no values.
                        // Such an editor adds nothing on save until both of its fields are filled
                        // in.
                        phonePointEditors.Add(new PhonemePointEditor(key.Phoneme));
                    }
                    else
                    {
                        phonePointEditors.Add(new PhonemePointEditor(phonemePoints[index]));
                        // Removing the matched point lets a second default with the same phoneme
                        // match the next saved duplicate instead of reusing this one.
                        phonemePoints.RemoveAt(index);
                    }
                }
            }

            public PhonemePointEditor this[int index]
            {
                // Indexes outside 0 to 25 return null instead of throwing.
                get { return index >= 0 && index < MaximumPointCount ? phonePointEditors[index] : null; }
            }

            public int Count { get { return phonePointEditors.Count; } }

            public void SavePhonemePointsToConfiguration()
            {
                // The list is rebuilt from scratch, so the configuration ends up holding only
                // editors that have both a frequency and an intensity.
                List<IPhonemePoint> phonemePoints = new List<IPhonemePoint>();
                foreach (PhonemePointEditor phonemePointEditor in phonePointEditors)
                {
                    phonemePointEditor.AddPhonemePoint(phonemePoints);
                }
                audiometryConfiguration.PhonemePoints = phonemePoints;
            }

            public void Dispose()
            {
                // Only empties the list; the editors themselves hold nothing to release.
                phonePointEditors.Clear();
            }

            /// <summary>
            /// Keeps the values as typed objects and converts them to and from text for binding.
            /// </summary>
            public class PhonemePointEditor : INotifyPropertyChanged
            {
                private Hertz frequency;
                private Decibel intensity;
                private readonly string phoneme;

                public PhonemePointEditor(IPhonemePoint phonemePointToEdit)
                {
                    ArgumentUtil.VerifyMandatoryArgument(phonemePointToEdit, nameof(phonemePointToEdit));
                    frequency = phonemePointToEdit.Frequency;
                    intensity = phonemePointToEdit.Intensity;
                    phoneme = phonemePointToEdit.Phoneme;
                }

                public PhonemePointEditor(string phoneme)
                {
                    // Used for a phoneme with no saved point; frequency and intensity stay unset.
                    this.phoneme = ArgumentUtil.VerifyMandatoryArgument(phoneme, nameof(phoneme));
                }

                public string Intensity
                {
                    get { return Decibel.FormatUnadorned(intensity); }
                    // Unlike Frequency, this setter raises no PropertyChanged, so the view only
                    // shows what it typed itself.
                    set { intensity = Decibel.Convert(value); }
                }
                public string Frequency 
                { 
                    get { return Hertz.FormatUnadorned(frequency); }
                    set 
                    { 
                        frequency = Hertz.Convert(value);
                        // Values above 12000 are capped. For example "15000" is stored as 12000
                        // and shown as "12000".
                        if (frequency != null && frequency > 12000)
                        {
                            frequency = Hertz.Convert(12000.ToString());
                        }
                        // The event fires after conversion and capping, so a clamp made here or by
                        // OnLostFocus shows up in the bound text box.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Frequency)));
                    }
                }
                public string Phoneme { get { return phoneme; } }

                public event PropertyChangedEventHandler PropertyChanged;

                public void AddPhonemePoint(List<IPhonemePoint> phonemePoints)
                {
                    // Points with a missing frequency or intensity are skipped, which keeps
                    // half-filled rows out of the saved configuration.
                    if (frequency != null && intensity != null && phonemePoints != null)
                    {
                        phonemePoints.Add(new PhonemePoint(frequency, intensity, phoneme));
                    }                    
                }
            }
        }
        #endregion
    }
}
