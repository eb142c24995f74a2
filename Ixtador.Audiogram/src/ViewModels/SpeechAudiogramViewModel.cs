using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtador.Audiogram.Converters;
using Ixtador.Audiogram.Models;
using ValbeLia.IxtadorSuiteCore.Source.Domain.Audiometry.ModelEntities;

namespace Ixtador.Audiogram.ViewModels
{
    /// <summary>
    /// What the speech audiogram chart shows: the speech points, the lines joining them (speech
    /// curves and norm curves) and the annotations, among them the norm curves' labels.
    /// </summary>
    public class SpeechAudiogramViewModel
    {
        private readonly List<AudiogramLabelAnnotationModel> normCurveLabels = new List<AudiogramLabelAnnotationModel>();

        public ObservableCollection<AudiogramSeriesPoint> DataPoints { get; } = new ObservableCollection<AudiogramSeriesPoint>();

        public ObservableCollection<AudiogramLine> ConnectingLines { get; } = new ObservableCollection<AudiogramLine>();

        public ObservableCollection<AudiogramAnnotationModelBase> AnnotationModels { get; } = new ObservableCollection<AudiogramAnnotationModelBase>();

        public bool ShowCrosshairs { get; set; }

        /// <summary>
        /// Labels a norm curve at the top of the score axis, above the curve's end.
        /// </summary>
        public void AddNormCurveLabel(int xValue, string label)
        {
            var labelModel = new AudiogramLabelAnnotationModel
            {
                HorizontalValue = xValue,
                VerticalValue = AudiogramChartAxisRanges.SpeechYAxisRange.Maximum,
                Content = label
            };
            normCurveLabels.Add(labelModel);
            AnnotationModels.Add(labelModel);
        }

        public void RemoveNormCurveLabels()
        {
            foreach (var labelModel in normCurveLabels)
            {
                AnnotationModels.Remove(labelModel);
            }

            normCurveLabels.Clear();
        }
    }
}
