using System.Linq;
using EvnoVik;
using Ixtador.Audiogram.Helpers;
using Xunit;

namespace Ixtador.Audiogram.Tests
{
    public class SymbolTests
    {
        [Fact]
        public void PointsAreNamedByEarAndKindWithTheNoResponseArrowOfTheirEar()
        {
            var test = PureToneSample.LoadTest();

            Assert.Equal(new[] { "LeftAir", "LeftAirMasked", "LeftBone", "LeftBoneMasked", "RightAir", "RightAirMasked" },
                         test.AudTonePoint.Select(AudiogramSymbolHelper.GetSymbolTemplateName).Distinct().OrderBy(n => n));
            Assert.Null(AudiogramSymbolHelper.GetSymbolAdditionTemplateName(test.AudTonePoint[0]));

            Assert.Equal("LeftSoundFieldUnaidedNoResponseColored",
                         AudiogramSymbolHelper.GetSymbolTemplateName(EarSide.Left, (int)SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_SF_noResponse_Colored));
            Assert.Equal("BothBoneVt", AudiogramSymbolHelper.GetSymbolTemplateName(EarSide.Right, (int)SymbolImages.TEST_SYMBOL_RightEar.Sym_BC_NoSide_VT));
            Assert.Equal("WeberNrIcon", AudiogramSymbolHelper.GetSymbolTemplateName(EarSide.Both, (int)SymbolImages.TEST_SYMBOL_RightEar.SymLeftRight_Weber_noResponse));
            Assert.Null(AudiogramSymbolHelper.GetSymbolTemplateName(EarSide.Left, -1));

            Assert.Equal("RightNoResponseArrow", AudiogramSymbolHelper.GetAudiogramSymbolAdditionTag("RightAirNoResponse", EarSide.Right));
            Assert.Equal("BothNoResponseArrow", AudiogramSymbolHelper.GetAudiogramSymbolAdditionTag("BothBoneNoResponse", EarSide.Both));
        }

        [Fact]
        public void SessionSymbolSetIsPublishedAndUnknownSetsFallBackToUsa()
        {
            var symbolSet = new SymbolSet();
            var session = new AudSession { AudSettings = new AudSessionAudSettings { SymbolSet = AudSessionAudSettingsSymbolSet.UK } };

            symbolSet.UpdateSymbolSet(session);
            Assert.Same(symbolSet, SymbolImages.SymbolSet);
            Assert.True(symbolSet.IsUKSet);
            // The UK set has a second symbol for unmasked air conduction only.
            Assert.True(symbolSet.UsingSecondSymbol(true, false));
            Assert.False(symbolSet.UsingSecondSymbol(true, true));

            session.AudSettings.SymbolSet = AudSessionAudSettingsSymbolSet.China;
            symbolSet.UpdateSymbolSet(session);
            Assert.True(symbolSet.HasBlackMaskedSpeakerSymbol);

            session.AudSettings.SymbolSet = AudSessionAudSettingsSymbolSet.MaskTriangle;
            symbolSet.UpdateSymbolSet(session);
            Assert.True(symbolSet.IsDefaultSet);
            Assert.False(symbolSet.HasBlackMaskedSpeakerSymbol);
        }
    }
}
