/*
 * Builds a Stenger view model for the speech test of a session and checks that choosing a result
 * writes it into that test.
 */
using TestSupport;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;
using Xunit;

namespace RalvoVex.Tests
{
    public class StengerTests
    {
        static StengerTests() => MonoWpfTypes.Register();

        [Fact]
        public void AStengerResultChosenForASpeechTestIsStoredInTheSpeechTest()
        {
            var speech = new Speech { Stenger = Stenger.Negative, OriginatingAudiometer = AudiometerType.Norrinix };
            var session = new SuiteSession();
            session.Add(speech);
            var view = new StengerViewModel(new SessionData(session), TestType.Speech, false);

            // The choice is set as the enum member's name; the speech test held Negative before,
            // so Positive can only come from this write.
            view.Stenger.Value = Stenger.Positive.ToString();

            Assert.Equal(Stenger.Positive, speech.Stenger);
        }
    }
}
