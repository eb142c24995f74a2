namespace AUDCommonCE.Enums
{
    /// <summary>
    /// Converted to the hardware FilterType by GetAsFilterType.
    /// </summary>
    public enum FilterMode
    {
        Linear = 0,
        FF_Equiv = 1,
        Non_Linear = 2,
    }
}
