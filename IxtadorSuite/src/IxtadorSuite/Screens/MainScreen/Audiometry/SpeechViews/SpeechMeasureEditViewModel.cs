/*
 * Copies a speech measure and one of its points into editable fields, then on OK parses the text
 * back into them. Nothing is written to the measure or point until OK runs. CompletionStatus
 * reports the outcome: null while editing, true after OK, false after Cancel.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Util;

    /// <summary>
    /// View model of the speech measure editor: the measure and point being edited, of one ear. The
    /// measurement, the levels and the score are edited as text; OK writes them to the measure and
    /// point, Cancel leaves both.
    /// </summary>
    public class SpeechMeasureEditViewModel : ViewModel
    {
        private static readonly Type ClassType = typeof(SpeechMeasureEditViewModel);

        public static readonly RoutedUICommand OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, Properties.Resources.Ok);
        public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, Properties.Resources.CancelPhrase);

        /// <summary>
        /// Stays null until a command runs; the setter raises a change so a bound view can react
        /// when editing ends.
        /// </summary>
        private bool? completionStatus;

        public SpeechMeasureEditViewModel(Ear ear, SpeechMeasure speechMeasure, SpeechPoint speechPoint)
        {
            Ear = ear;
            SpeechMeasure = speechMeasure;
            SpeechPoint = speechPoint;

            SpeechMeasurement = speechMeasure.SpeechMeasurement;
            IntensityLevel = Decibel.FormatUnadorned(speechPoint.IntensityLevel);
            IntensityMaskingLevel = Decibel.FormatUnadorned(speechPoint.IntensityMaskingLevel);
            // A missing score is shown as empty text, and OkExecuted treats blank text as no new
            // score.
            Score = speechPoint.Score == null ? string.Empty : Percent.FormatUnadorned(speechPoint.Score);

            // OK stays disabled while no measurement is selected, so a null measurement is never
            // written to the measure.
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted, (s, e) => e.CanExecute = SpeechMeasurement != null);
            // Cancel only sets the status; the measure and point keep their values.
            RegisterClassCommandBinding(ClassType, CancelCommand, (s, e) => CompletionStatus = false);
        }

        public Ear Ear { get; }

        public SpeechMeasure SpeechMeasure { get; }

        public SpeechPoint SpeechPoint { get; }

        public IEnumerable<SpeechMeasurement> SpeechMeasurements => Enumeration<SpeechMeasurement>.Values;

        public SpeechMeasurement SpeechMeasurement { get; set; }

        public string IntensityLevel { get; set; }

        public string IntensityMaskingLevel { get; set; }

        public string Score { get; set; }

        public bool? CompletionStatus
        {
            get => completionStatus;
            private set
            {
                completionStatus = value;
                RaisePropertyChangedEvent(nameof(CompletionStatus));
            }
        }

        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The ear is written to the measure as well, so OK assigns the measure to the ear this
            // editor was opened for.
            SpeechMeasure.Ear = Ear;
            SpeechMeasure.SpeechMeasurement = SpeechMeasurement;
            SpeechPoint.IntensityLevel = Decibel.Convert(IntensityLevel);
            SpeechPoint.IntensityMaskingLevel = Decibel.Convert(IntensityMaskingLevel);
            // A blank score leaves the point's existing score in place rather than clearing it.
            if (!string.IsNullOrWhiteSpace(Score))
            {
                SpeechPoint.Score = Percent.Convert(Score);
            }

            CompletionStatus = true;
        }
    }
}
