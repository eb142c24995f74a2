using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders
{
    /// <summary>
    /// The stimulus timing is a single character: '0' for fixed (manual) timing and '1' for automatic.
    /// </summary>
    public sealed class ExecutionEncoder : OneCharEncoder<Execution>
    {
        #region Static members

        public static readonly ExecutionEncoder Instance = new ExecutionEncoder();

        #endregion

        #region Ctors

        private ExecutionEncoder()
        {
            Add('0', Execution.Manual);
            Add('1', Execution.Automatic);
        }

        #endregion
    }
}
