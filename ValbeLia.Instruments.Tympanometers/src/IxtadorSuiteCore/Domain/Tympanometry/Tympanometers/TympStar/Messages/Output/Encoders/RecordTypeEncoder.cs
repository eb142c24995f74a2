/*
 * Maps each single character from '1' through '9' to one of nine RecordType values, in a shared
 * instance that the static constructor fills once.
 */
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    public sealed class RecordTypeEncoder : OneCharEncoder<RecordType>
    {
        #region Static members

        /// <summary>
        /// The null initializer runs first and the static constructor then replaces it. That
        /// constructor completes before any code can read Instance, so readers always see the
        /// filled encoder.
        /// </summary>
        public static readonly RecordTypeEncoder Instance = null;

        static RecordTypeEncoder()
        {
            Instance = new RecordTypeEncoder();

            Instance.Add('1', RecordType.Summary);
            Instance.Add('2', RecordType.XyData);
            Instance.Add('3', RecordType.EndOfData);
            Instance.Add('4', RecordType.Error);
            Instance.Add('5', RecordType.CurrentData);
            Instance.Add('6', RecordType.UnitIdentifier);
            Instance.Add('7', RecordType.ModeChange);
            Instance.Add('8', RecordType.SummaryWithXyData);
            Instance.Add('9', RecordType.Query);
        }

        #endregion
    }
}
