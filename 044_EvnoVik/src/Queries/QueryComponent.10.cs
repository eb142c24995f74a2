namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
    }
}
