/*
 * Fixes the diagnostic base to DiagnosticLine curves and adds a second Add and Remove pair for the
 * separate line type TLine.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Xml.Serialization;

    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    public interface IDiagnosticTympanometryMultiHz<TLine> : IDiagnosticTympanometry<DiagnosticLine> where TLine : IDiagnosticLine
    {
        bool Add(TLine diagnosticLine);

        bool Remove(TLine diagnosticLine);
    }
}
