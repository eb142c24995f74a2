/*
 * Holds measurement conditions and tone points for an uncomfortable level, in the same shape as
 * the tone threshold audiogram.
 */
using System.Collections.Generic;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class UncomfortableLevel
    {
        public global::GaldaLin.Domain.Model.AutomatedAudiometry.AudMeasurementConditions AudMeasurementConditions { get; set; }

        public IEnumerable<AudTonePoint> AudTonePoints { get; set; }
    }
}
