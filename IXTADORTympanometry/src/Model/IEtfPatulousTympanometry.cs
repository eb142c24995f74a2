/*
 * Describes an ETF patulous test with its auto sequence, click rate, inversion flag, reflex
 * result, error code and a sequence of EtfPatulousData measurements.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    public interface IEtfPatulousTympanometry : ITympanometry
    {
        OnOff AutoSequence { get; set; }

        int ClickRate { get; set; }

        /// <summary>
        /// This collection has a setter, so the whole sequence can be replaced at once.
        /// </summary>
        IEnumerable<EtfPatulousData> EtfPatulousData { get; set; }

        bool Inverted { get; set; }

        ReflexTestResults ReflexTestResult { get; set; }

        TestErrorCode TestErrorCode { get; set; }
    }
}
