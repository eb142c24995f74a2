using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     This interface indicates whether this test is a diagnostic test or not
    /// </summary>
    /// <seealso cref="ValbeLia.IxtadorCore.Domain.Model.IKind" />
    /// <seealso cref="ValbeLia.IxtadorCore.Domain.Model.ITest" />
    public interface IAudiometry : ITest, IKind
    {
        /// <summary>
        ///     Gets the type of the originating audiometer.
        /// </summary>
        /// <value>
        ///     The type of the originating audiometer.
        /// </value>
        AudiometerType OriginatingAudiometer { get; }

        /// <summary>
        ///     Determines whether this instance contains data (concrete descendant).
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        bool IsEmpty { get; }

        /// <summary>
        ///     Gets the type of the test.
        /// </summary>
        /// <value>
        ///     The type of the test.
        /// </value>
        TestType TestType { get; }

        /// <summary>
        ///     Gets a value indicating whether this instance is came from AMTAS or not.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is from amtas; otherwise, <c>false</c>.
        /// </value>
        bool IsFromAmtas { get; }
    }
}
