/*
 * Encodes the sweep direction as one digit, '0' for positive to negative and '1' for negative to
 * positive.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    public class SweepDirectionEncoder : OneCharEncoder<SweepDirection>
    {
        #region Static members

        /// <summary>
        /// The mappings are added in the private constructor that this initializer calls, so the
        /// instance is complete as soon as it is assigned.
        /// </summary>
        public static readonly SweepDirectionEncoder Instance = new SweepDirectionEncoder();

        #endregion

        #region Ctors

        private SweepDirectionEncoder()
        {
            Add('0', SweepDirection.PositiveToNegative);
            Add('1', SweepDirection.NegativeToPositive);
        }

        #endregion
    }
}
