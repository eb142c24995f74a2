namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    /// <summary>
    ///     Sentence Type
    /// </summary>
    public enum SentenceType
    {
        /// <summary>
        ///     Basic
        /// </summary>
        Basic = 0,

        /// <summary>
        ///     High Frequency Emphasis
        /// </summary>
        Hfe = 1,

        /// <summary>
        ///     High Frequency Emphasis Low Pass
        /// </summary>
        HfeLp = 2
    }
}
