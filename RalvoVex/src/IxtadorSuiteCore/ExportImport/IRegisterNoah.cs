namespace ValbeLia.IxtadorSuiteCore.ExportImport
{
    /// <summary>
    /// Links a device to an INoah instance; UnRegister takes the instance that was registered.
    /// </summary>
    public interface IRegisterNoah
    {
        /// <summary>
        /// Method to register a INoah instance to a device.
        /// </summary>
        void Register(INoah exchange);

        /// <summary>
        /// Method to unregister a INoah instance from a device.
        /// </summary>
        void UnRegister(INoah exchange);
    }
}
