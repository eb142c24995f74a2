/*
 * Describes a multi-frequency delta curve as an admittance status plus xy points. It uses the same
 * read-only XyPairs and Add/Remove pattern as IDiagnosticLine.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    public interface IMultiHzDeltaLine
    {

        AdmittanceStatus AdmittanceStatus { get; set; }

        IEnumerable<XyPair> XyPairs { get; }

        bool Add(XyPair xyPair);

        void Add(IEnumerable<XyPair> xyPairsToAdd);

        bool Remove(XyPair xyPair);
    }
}
