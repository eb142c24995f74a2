/*
 * Groups measurement conditions with a sequence of tone points as one plain, settable result that
 * has no behaviour of its own.
 */
using System.Collections.Generic;
using GaldaLin.Domain.Model.AutomatedAudiometry;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class MostComfortableLevel
    {
        public AudMeasurementConditions AudMeasurementConditions { get; set; }
        public IEnumerable<AudTonePoint> AudTonePoints { get; set; }
    }
}
