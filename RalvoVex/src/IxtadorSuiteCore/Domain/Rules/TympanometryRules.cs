/*
 * Validates tympanometry tests and returns a single Violation, or null when no problem is found.
 * The general Verify dispatches on the runtime type to the diagnostic or reflex-threshold overload
 * and returns null for any other type. Diagnostic tests are checked line by line through a private
 * overload, and the per-line violations are merged into one Violation.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Domain.Rules
{
    public class TympanometryRules
    {
        public static Violation Verify(IxtadorTympanometry.Domain.ModelEntities.Tympanometry test)
        {
            if (test == null)
            {
                return null;
            }

            if (test is DiagnosticTympanometry)
            {
                return Verify(test as DiagnosticTympanometry);
            }

            if (test is ReflexThresholdTympanometry)
            {
                return Verify(test as ReflexThresholdTympanometry);
            }
            return null;
        }
        /// <summary>
        /// Flags a reflex threshold whose trace type is missing or whose trace mark has no value.
        /// The message receives probe tone, admittance status, activator, ear and stimulus-ear
        /// status as format arguments 0 to 4 in that order.
        /// </summary>
        public static Violation Verify(ReflexThresholdTympanometry reflexThresholdTympanometry)
        {
            if (reflexThresholdTympanometry == null)
            {
                return null;
            }

            if ((reflexThresholdTympanometry.TraceType == null) || (!reflexThresholdTympanometry.TraceMark.HasValue))
            {
                return new Violation(string.Format(Resources.ProblemsWithReflexThreshold, reflexThresholdTympanometry.ProbeTone, reflexThresholdTympanometry.AdmittanceStatus,
                                                  reflexThresholdTympanometry.Activator, reflexThresholdTympanometry.Ear, reflexThresholdTympanometry.StimulusEarStatus));
            }

            return null;
        }

        public static Violation Verify(DiagnosticTympanometry diagnosticTympanometry)
        {
            if (diagnosticTympanometry == null)
            {
                return null;
            }

            var violations = new List<Violation>();
            foreach (var diagnosticLine in diagnosticTympanometry.Lines)
            {
                var violation = Verify(diagnosticTympanometry, diagnosticLine);
                if (violation != null)
                {
                    violations.Add(violation);
                }
            }
            if (violations.Count > 0)
            {
                // Merges the per-line violations so the caller receives one Violation however many
                // lines failed; with none, null is returned.
                var mergedViolation = new Violation();
                mergedViolation.Add(violations);
                return mergedViolation;
            }

            return null;
        }

        private static Violation Verify(DiagnosticTympanometry diagnosticTympanometry, IDiagnosticLine diagnosticLine)
        {
            if (diagnosticTympanometry == null || diagnosticLine == null)
            {
                return null;
            }

            // Lines with Y admittance at the 226 Hz probe tone are exempt from the peak checks.
            if ((diagnosticLine.AdmittanceStatus == AdmittanceStatus.Y) && (diagnosticTympanometry.ProbeTone == ProbeTone.Hz226))
            {
                return null;
            }

            // Missing peak pressure or compliance picks the message by admittance status: a Y line
            // at another probe tone gets the Y message and any non-Y line gets the other, each
            // formatted with probe tone, admittance status and ear.
            if ((diagnosticLine.PeakPressure == null) || (!diagnosticLine.PeakCompliance.HasValue))
            {
                if (diagnosticLine.AdmittanceStatus == AdmittanceStatus.Y)
                {
                    return new Violation(string.Format(Resources.TympanometryDiagnosticYErrorMessage, diagnosticTympanometry.ProbeTone,
                                                       diagnosticLine.AdmittanceStatus, diagnosticTympanometry.Ear));
                }

                return new Violation(string.Format(Resources.TympanometryDiagnosticNonYErrorMessage, diagnosticTympanometry.ProbeTone,
                                                   diagnosticLine.AdmittanceStatus, diagnosticTympanometry.Ear));
            }
            return null;
        }
    }
}
