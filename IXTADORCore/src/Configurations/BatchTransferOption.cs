using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    ///     Indicates which option the batch transfer function should use on the batch transfer dialog.
    /// </summary>
    public sealed class BatchTransferOption : Enumeration<BatchTransferOption>
    {
        /// <summary>
        /// The download new files option
        /// </summary>
        public static readonly BatchTransferOption NewFilesOnly = new BatchTransferOption(
            "New Files Only",
            Properties.Resources.BatchTransferOption1);

        /// <summary>
        /// The download all option
        /// </summary>
        public static readonly BatchTransferOption AllFiles = new BatchTransferOption(
            "All Files",
            Properties.Resources.BatchTransferOption2);

        /// <summary>
        /// Initializes the <see cref="BatchTransferOption"/> class.
        /// </summary>
        static BatchTransferOption()
        {
            // When no choice has been made, only new files are transferred.
            DefaultValue = NewFilesOnly;
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="BatchTransferOption"/> class from being created.
        /// </summary>
        /// <param name="moniker">The moniker.</param>
        /// <param name="linguaFranca">The lingua franca.</param>
        private BatchTransferOption(string moniker, string linguaFranca)
          : base(moniker, linguaFranca)
        {
        }
    }
}
