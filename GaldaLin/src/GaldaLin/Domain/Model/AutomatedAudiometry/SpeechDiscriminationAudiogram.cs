/*
 * Holds the measurement conditions of a speech discrimination test together with its scored
 * points, as plain settable properties.
 */
using GaldaLin.Domain.Model.AutomatedAudiometry;
using System.Collections.Generic;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class SpeechDiscriminationAudiogram
    {
        public AudMeasurementConditions AudMeasurementConditions
        {
            get;
            set;
        }
        /// <summary>
        /// Stays null until assigned, and the setter keeps whatever sequence it is given.
        /// </summary>
        public IEnumerable<SpeechResultPoint> SpeechDiscriminationPoints
        {
            get;
            set;
        }
    }
}
