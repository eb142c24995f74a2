/*
 * Holds one diagnostic reflex result for a probe tone and stimulus. It is built either as an empty
 * placeholder from the tone and stimulus alone, or filled from a ReflexTympanometry's pressure,
 * selected amplitude and selected trace. Results sort by stimulus.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
  public class DiagnosticReflexResult : IComparable
  {
    public ProbeTone ProbeTone { get; private set; }
    public Stimulus Stimulus { get; private set; }
    public double Amplitude { get; private set; }
    public Decibel Intensity { get; private set; }
    public Pressure Pressure { get; private set; }
    public ReflexTestResults ReflexResult { get; private set; }

    public DiagnosticReflexResult(ProbeTone probeTone, Stimulus stimulus)
    {
      ProbeTone = probeTone;
      Stimulus = stimulus;
      // double.MinValue marks that no amplitude has been measured yet. Intensity, pressure and
      // result stay null until real data exists.
      Amplitude = double.MinValue;
      Intensity = null;
      Pressure = null;
      ReflexResult = null;
    }

    public DiagnosticReflexResult(ReflexTympanometry reflex)
    {
      ProbeTone = reflex.ProbeTone;
      Stimulus = reflex.Activator;
      Pressure = reflex.Pressure;
      // With no selected amplitude, Amplitude keeps the default 0, not the MinValue placeholder
      // used by the other constructor.
      if (reflex.SelectedAmplitude != null)
      {
        Amplitude = reflex.SelectedAmplitude.Value;
      }
      if (reflex.SelectedTrace != null)
      {
        Intensity = reflex.SelectedTrace.Intensity;
        ReflexResult = reflex.SelectedTrace.ReflexResult;
      }
    }

    public int CompareTo(object other)
    {
      // A null, a non-result, or a missing own Stimulus all compare as equal (0), so sorting
      // leaves such items unordered.
      if (other == null || !(other is DiagnosticReflexResult) || Stimulus == null)
      {
        return 0;
      }

      var otherAsDia = other as DiagnosticReflexResult;
      return Stimulus.CompareTo(otherAsDia.Stimulus);
    }
  }
}
