namespace ValbeLia.IxtadorSuiteCore.Views
{
    /// <summary>
    /// The four test kinds: audiometry, tympanometry, OAE and otoscopy.
    /// </summary>
    public enum TestInformationType
    {
        Audiometry,
        Tympanometry,
        OAE,
        Otoscopy
    }
}
