namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     This interface indicates whether this test is a diagnostic test or not
    /// </summary>
    /// <seealso cref="ValbeLia.IxtadorCore.Domain.Model.IKind" />
    /// <seealso cref="ValbeLia.IxtadorCore.Domain.Model.ITest" />
    public interface IStengerTest : IAudiometry
    {
        /// <summary>
        ///     Gets the stenger.
        /// </summary>
        /// <value>
        ///     The stenger.
        /// </value>
        Stenger Stenger { get; }
    }
}
