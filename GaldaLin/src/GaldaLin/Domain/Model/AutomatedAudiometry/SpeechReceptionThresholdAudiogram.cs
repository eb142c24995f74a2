/*
 * Groups the measurement conditions of a speech reception threshold test with its speech points,
 * with no validation.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using GaldaLin.Domain.Model.AutomatedAudiometry;
using System.Collections.Generic;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class SpeechReceptionThresholdAudiogram
    {
        public AudMeasurementConditions AudMeasurementConditions
        {
            get;
            set;
        }
        /// <summary>
        /// A mutable List, so callers can add points in place; it is null until assigned.
        /// </summary>
        public List<SpeechPoint> SpeechReceptionPoints
        {
            get;
            set;
        }
    }
}
