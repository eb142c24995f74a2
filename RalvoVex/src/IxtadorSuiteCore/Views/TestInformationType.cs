namespace ValbeLia.IxtadorSuiteCore.Views
{
    /// <summary>
    /// The four test kinds: audiometry, tympanometry, OAE and otoscopy; Default takes the
    /// session's first test.
    /// </summary>
    public enum TestInformationType
    {
        Audiometry,
        Tympanometry,
        OAE,
        Otoscopy,
        Default
    }
}
