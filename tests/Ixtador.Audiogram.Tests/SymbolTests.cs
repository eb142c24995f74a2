/*
 * Checks that UpdateSymbolSet reads the symbol set from the session's settings and publishes the
 * same instance as SymbolImages.SymbolSet. It also checks the flags it sets for the UK and China
 * sets, and that a set without special handling, MaskTriangle here, becomes the default set.
 */
using System.Linq;
using EvnoVik;
using Ixtador.Audiogram.Helpers;
using Xunit;

namespace Ixtador.Audiogram.Tests
{
    public class SymbolTests
    {
        [Fact]
        public void SessionSymbolSetIsPublishedAndUnknownSetsFallBackToUsa()
        {
            var symbolSet = new SymbolSet();
            var session = new AudSession { AudSettings = new AudSessionAudSettings { SymbolSet = AudSessionAudSettingsSymbolSet.UK } };

            symbolSet.UpdateSymbolSet(session);
            // Assert.Same shows the static property holds this very instance.
            Assert.Same(symbolSet, SymbolImages.SymbolSet);
            Assert.True(symbolSet.IsUKSet);
            // The UK set has a second symbol for unmasked air conduction only.
            Assert.True(symbolSet.UsingSecondSymbol(true, false));
            Assert.False(symbolSet.UsingSecondSymbol(true, true));

            session.AudSettings.SymbolSet = AudSessionAudSettingsSymbolSet.China;
            // The same instance is updated in place, and each call reads the session again.
            symbolSet.UpdateSymbolSet(session);
            Assert.True(symbolSet.HasBlackMaskedSpeakerSymbol);

            session.AudSettings.SymbolSet = AudSessionAudSettingsSymbolSet.MaskTriangle;
            symbolSet.UpdateSymbolSet(session);
            // The default set is chosen, and the China flag from the previous update is cleared,
            // so flags do not carry over between updates.
            Assert.True(symbolSet.IsDefaultSet);
            Assert.False(symbolSet.HasBlackMaskedSpeakerSymbol);
        }
    }
}
