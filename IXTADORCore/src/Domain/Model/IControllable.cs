namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// Device that can be asked to send its tests.
    /// </summary>
    public interface IControllable
    {
        #region METHODS

        /// <summary>
        /// Request all tests from the controllable device.
        /// </summary>
        void RequestTests();

        #endregion
    }
}
