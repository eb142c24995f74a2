namespace ValbeLia.IxtadorSuiteCore.ExportImport
{
    /// <summary>
    /// Clients will register as a PropertyChangeListener with the appropriate instance of INoah. 
    /// The IPropertyChangeListener paradigm reports to its clients before and after the CurrentPatient property is changed. 
    /// </summary>
    public interface IPropertyChangeListener
    {
        /// <summary>
        /// Report that the CurrentPatient property in the associated INoah instance is going to change. 
        /// If this client is not prepared to abandon their use of the data provider, they should return false. 
        /// </summary>
        /// <returns>True if the change can be made.</returns>
        bool PreChange();
        /// <summary>
        /// Report that the CurrentPatient property in the associated INoah instance has been changed.
        /// </summary>
        void PostChange();
        /// <summary>
        /// Called to determine if it is OK to change the current patient. 
        /// </summary>
        bool OkToChangePatient();
        /// <summary>
        /// Called to determine if the listener can be disconnected from NOAH.
        /// Not OK, if the listener does not want to skip doing a save when changing patients.
        /// </summary>
        bool OkToDisconnectNoah();
    }
}
