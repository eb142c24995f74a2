/*
 * Validates a session by requiring an instrument serial number on its tests, and yields at most
 * one violation. Verify returns an empty list for a null session. Otherwise it delegates to a
 * checker that first asks whether any qualifying test lacks a serial number and only then looks up
 * that test's instrument description for the message.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.Rules
{
    public static class SessionRules
    {
        public static List<Violation> Verify(Session session)
        {
            var violations = new List<Violation>();

            if (session == null)
            {
                return violations;
            }

            VerifyInstrumentSerialNumber(session, violations);

            return violations;
        }

        private static void VerifyInstrumentSerialNumber(ISession<Test> session, ICollection<Violation> violations)
        {
            if (session == null)
            {
                return;
            }

            if (HasInstrumentSerialNumberViolation(session))
            {
                // Only the first offending test is named, giving its description followed by " : "
                // and the resource text, even when several tests lack serial numbers.
                violations.Add(new Violation(GetFirstInstrumentDescriptionWithSerialNumberViolation(session) +
                                             " : " + Resources.InstrumentSerialNumberMustExistViolation));
            }
        }

        private static bool HasInstrumentSerialNumberViolation(ISession<Test> session)
        {
            // Speech tests, tests whose description equals FlexPhrase and tests with no
            // description are excluded before looking for an empty serial number.
            return session.Tests.Where(test => !(test is Speech) &&
                                               !string.Equals((string) test.InstrumentDescription, Resources.FlexPhrase) &&
                                               !string.IsNullOrEmpty((string) test.InstrumentDescription)).
                    Any(test => string.IsNullOrEmpty((string) test.InstrumentSerialNumber));
        }

        private static string GetFirstInstrumentDescriptionWithSerialNumberViolation(ISession<Test> session)
        {
            // Uses the same filter with First, which throws when nothing matches, so it is called
            // only after the Has check returns true.
            return (string) session.Tests.Where(test => !(test is Speech) &&
                                                        !string.Equals((string) test.InstrumentDescription, Resources.FlexPhrase) &&
                                                        !string.IsNullOrEmpty((string) test.InstrumentDescription)).
                            First(test => string.IsNullOrEmpty((string) test.InstrumentSerialNumber)).InstrumentDescription;
        }
    }
}
