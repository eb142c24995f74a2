/*
 * Wraps a Test for the patient selection screen, exposing it both as Test and as the Principal
 * that a type-based template selector matches on. TestDescription picks a display label by
 * checking the test's runtime type against a fixed sequence of domain classes, formatting the
 * probe tone or protocol into resource phrases where one applies. DateTimeString and ExaminerLabel
 * supply the creation date text and the configured examiner label.
 */
using System;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
	public class TestViewModel: IPrincipalAccessor
	{
		public TestViewModel(Test test)
		{
			this.test = ArgumentUtil.VerifyMandatoryArgument(test, "test");
		}

		public Test Test { get { return test; } }

		/// <summary>
		/// Returns the same object as Test, typed as object, so template lookup works from the
		/// test's runtime type.
		/// </summary>
		public object Principal { get { return test; } }

        public string TestDescription
		{
			get
			{
				// The checks run in order and the first match returns, so if one test class
				// derives from another, the more specific check must stay earlier to keep its
				// label.
				SoundAudiometry soundAudiometryTest = test as SoundAudiometry;

				if (soundAudiometryTest != null)
				{
					return soundAudiometryTest.TestDescription;
				}

				AudiometryClassification classification = test as AudiometryClassification;

				// A classification gets the screening label only when AmtasScreening is set;
				// otherwise it falls through to the remaining checks.
				if ((classification != null) && (classification.AmtasScreening != null))
				{
					return Properties.Resources.Screening;
				}

				if (test is NoiseMonitoring)
				{
					return Properties.Resources.Ambient;
				}

				// These four speech-related classes share one unformatted label.
				if ((test is Speech) ||
					(test is QuickSinTest) ||
					(test is BkbTest) ||
					(test is AcousticContrastThresholdTest))
				{
					return Properties.Resources.SpeechPhrase;
				}

				ScreeningTympanometry screeningTympanometryTest = test as ScreeningTympanometry;

				if (screeningTympanometryTest != null)
				{
					// The probe tone is passed as the format argument of the resource phrase.
					return String.Format(Properties.Resources.TympScreeningDescriptionPhrase, screeningTympanometryTest.ProbeTone);
				}

				ReflexGrowthTympanometry reflexGrowthTympanometryTest = test as ReflexGrowthTympanometry;

				if (reflexGrowthTympanometryTest != null)
				{
					return String.Format(Properties.Resources.ReflexGrowthDescriptionPhrase, reflexGrowthTympanometryTest.ProbeTone);
				}

				ReflexThresholdTympanometry reflexThresholdTympanometryTest = test as ReflexThresholdTympanometry;

				if (reflexThresholdTympanometryTest != null)
				{
					return String.Format(Properties.Resources.ReflexThresholdDescriptionPhrase, reflexThresholdTympanometryTest.ProbeTone);
				}

				EtfIntactTympanometry etfIntactTympanometryTest = test as EtfIntactTympanometry;

				if (etfIntactTympanometryTest != null)
				{
					return String.Format(Properties.Resources.TympEtfIntactPhrase, etfIntactTympanometryTest.ProbeTone);
				}

				DecayTympanometry decayTympanometryTest = test as DecayTympanometry;

				if (decayTympanometryTest != null)
				{
					return String.Format(Properties.Resources.ReflexDecayDescriptionPhrase, decayTympanometryTest.ProbeTone);
				}

				ArltTympanometry arltTympanometryTest = test as ArltTympanometry;

				if (arltTympanometryTest != null)
				{
					return String.Format(Properties.Resources.ReflexARLTDescriptionPhrase, arltTympanometryTest.ProbeTone);
				}

				EtfPerforatedTympanometry etfPerforatedTympanometryTest = test as EtfPerforatedTympanometry;

				if (etfPerforatedTympanometryTest != null)
				{
					// Unlike its neighbouring tympanometry branches, the perforated case uses a
					// fixed phrase without the probe tone.
					return Properties.Resources.TympEtfPerfPhrase;
				}

				EtfPatulousTympanometry etfPatulousTympanometryTest = test as EtfPatulousTympanometry;

				if (etfPatulousTympanometryTest != null)
				{
					return String.Format(Properties.Resources.PatulousETFDescriptionPhrase, etfPatulousTympanometryTest.ProbeTone);
				}
				
				// Checked after the specialised tympanometry types, so any of them deriving from
				// this class keeps its own label.
				DiagnosticTympanometry diagnosticTympanometryTest = test as DiagnosticTympanometry;

				if (diagnosticTympanometryTest != null)
				{
					return String.Format(Properties.Resources.TympanogramViewNamePhrase, diagnosticTympanometryTest.ProbeTone);
				}

				if (test is WideBandTympanometry)
				{
					// No format arguments are given, so the phrase is used without substitution.
					return String.Format(Properties.Resources.WideBandTympanogramViewNamePhrase);
				}

				if (test is MultiHzTympanometry)
				{
					return String.Format(Properties.Resources.MultiHzTympanogramViewNamePhrase);
				}

				OAEScreenerTest oaeTest = test as OAEScreenerTest;

				if (oaeTest != null)
				{
					return String.Format(Properties.Resources.OAEViewNamePhrase, oaeTest.Protocol);
				}

			    if (test is Otoscopy)
			    {
			        return Properties.Resources.OtoscopyPhrase;
			    }

				// Any unmatched test type yields an empty description rather than null.
				return String.Empty;
			}
		}

        public string DateTimeString
        {
            get { return DateUtil.Format(test.CreationDate); }
        }

        public string ExaminerLabel
        {
            get
            {
                // The label is fetched from the configured field labels on each read, not cached
                // here.
                var fieldLabels = ConfigurableFieldLabels.Instance.GetFieldLabel(FieldNames.Examiner);
                return fieldLabels.Label;
            }
        }

        #region Member data

        private readonly Test test;

		#endregion
	}
}
