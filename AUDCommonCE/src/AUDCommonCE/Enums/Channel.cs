namespace AUDCommonCE.Enums
{
    /// <summary>
    /// Ch1 and Ch2 are zero-based, so they can index per-channel arrays.
    /// </summary>
    public enum Channel
    {
        Unknown = -1,
        Ch1 = 0,
        Ch2 = 1,
        All = 2,
        // The names the test logic uses: BothSame sets both channels to one value.
        Channel1 = Ch1,
        Channel2 = Ch2,
        Both = All,
        BothSame = 3
    }
}
