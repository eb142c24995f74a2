/*
 * Maps one character to each screening reflex result. Digits '0' to '6' cover the seven listed
 * results and '-' stands for NoData, in a shared instance that the static constructor fills.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    /// <summary>
    /// This class encodes the reflex test status in a char form.
    /// </summary>
    public sealed class ScreeningReflexDataEncoder : OneCharEncoder<ReflexTestResults>
    {
        #region Static members

        public static readonly ScreeningReflexDataEncoder Instance = null;

        static ScreeningReflexDataEncoder()
        {
            Instance = new ScreeningReflexDataEncoder();

            Instance.Add('0', ReflexTestResults.NA);
            Instance.Add('1', ReflexTestResults.NT);
            Instance.Add('2', ReflexTestResults.NR);
            Instance.Add('3', ReflexTestResults.Yes);
            // NT_ and NR_ get their own keys, '4' and '5', apart from NT and NR at '1' and '2', so
            // each variant has a distinct character.
            Instance.Add('4', ReflexTestResults.NT_);
            Instance.Add('5', ReflexTestResults.NR_);
            Instance.Add('6', ReflexTestResults.NtCal);
            // '-' is the only non-digit key in this table.
            Instance.Add('-', ReflexTestResults.NoData);
        }

        #endregion
    }
}
