// The names under which the suite kept its legacy lists of names (Testers.dat, Locations.dat,
// Reliability.dat); the migrations read each list by its name.

namespace ValbeLia.IxtadorCore.Domain.ModelProperties
{
    /// <summary>An examiner's name in the legacy examiners list.</summary>
    public static class ExaminerName
    {
    }

    /// <summary>A reliability phrase in the legacy reliability list.</summary>
    public static class ReliabilityName
    {
    }
}

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelProperties
{
    /// <summary>A location's name in the legacy locations list.</summary>
    public static class LocationName
    {
    }
}
