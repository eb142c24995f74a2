/*
 * Holds one tone point as plain settable data: stimulus frequency and level, its point status, and
 * the masking frequency and level.
 */
using System;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public class AudTonePoint
    {
        public double StimulusFrequency { get; set; }
        public Double StimulusLevel { get; set; }
        public PointStatus TonePointStatus { get; set; }
        public Double MaskingFrequency { get; set; }
        public Double MaskingLevel { get; set; }
    }
}
