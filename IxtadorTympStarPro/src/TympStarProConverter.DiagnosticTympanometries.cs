/*
 * Turns the tympanometry data groups of a parsed TympStar Pro client into IXTADOR
 * DiagnosticTympanometry entities. Each data group becomes one tympanometry, and each item in it
 * becomes one DiagnosticLine carrying its peaks and curve points. FindDiagnosticTympanometries
 * walks the session's diagnostic data set and keeps only the selected groups.
 * BuildScreeningTympanometries builds one entity from a single screener group, reading its
 * gradient setting from the screener settings. Both lean on the class's helpers (GetEar,
 * GetProbeTone, ToTickInterval, ToPeakPoint, ToXyPair and others) for value mapping, and both fill
 * the entity before adding lines, because lines take the group-level pressure range, sweep rate
 * and gradient status.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Methods to convert from the TympStar Pro XML format to the IXTADOR format
    /// </summary>
    public partial class TympStarProConverter
    {
        #region Methods

        /// <summary>
        /// Searches and returns back diagnostic tympanometries found in the TYMPStar Pro XML file
        /// </summary>
        /// <param name="client">TYMPStar Pro Client object</param>
        /// <returns>Collection of diagnostic tympanometries found</returns>
        public static IEnumerable<IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry> FindDiagnosticTympanometries(Xml.Two_Zero.Client client)
        {
            // Any exception in the body is logged and turns into a null return. So callers get
            // null both when there is no data and when conversion fails, while an empty list means
            // groups existed but none was selected.
            try
            {
                // The null-conditional chain covers only the path down to the data set.
                // TestDataSettings and DeviceInfo are read below without a check, and if either is
                // null the exception goes to the catch.
                if (client?.Session?.TestDataSet?.TympanometryDataSet == null)
                {
                    return null;
                }

                var dataGroups = client.Session.TestDataSet.TympanometryDataSet;
                List<IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry> results = new List<IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry>();
                // The gradient status comes from the session-wide setting, so it is worked out
                // once and shared by every tympanometry and line this call produces.
                var gradientStatus = GetGradientStatus(client.Session.TestDataSettings.TympanometryDataSettings.Gradient);

                foreach (var dataGroup in dataGroups)
                {
                    // Selection rule: a lone group is always converted, and when there are two or
                    // more only Marked ones are. Example: three groups with one marked gives one
                    // result, and a single unmarked group still gives one.
                    if (dataGroups.Length <= 1 || dataGroup.Marked)
                    {
                        // NaN stays only when the group has no items. Otherwise the loop over
                        // items below overwrites this first-item value, so the final value comes
                        // from the last item.
                        double earCanalVolumeOrC1 = double.NaN;
                        if (dataGroup.Items.Length != 0)
                        {
                            earCanalVolumeOrC1 = dataGroup.Items[0].Volume;
                        }

                        var yAxis = dataGroup.DataScaling.YAxisScaling;
                        var xAxis = dataGroup.DataScaling.XAxisScaling;
                        var axisGradient = client.Session.TestDataSettings.TympanometryDataSettings.Gradient;
                        var data = dataGroup.Items.FirstOrDefault();
                        // With no items, FirstOrDefault yields null and StartPressure stays null
                        // instead of throwing.
                        var startPressure = data != null ? new IxtadorCore.Framework.Pressure(data.StartPressure) : null;

                        // ToFirstTick can yield NaN. The initializer tests for it with
                        // object.Equals rather than ==, because Double.Equals treats NaN as equal
                        // to NaN, whereas == is always false for NaN.
                        double xAxisFirstTick = ToFirstTick(xAxis.Labels.Positions.Values);
                        double yAxisFirstTick = ToFirstTick(yAxis.Labels.Positions.Values);

                        // The calibration date is parsed with the invariant culture, so the result
                        // does not depend on the machine's locale. A null or unparseable string
                        // throws, and the outer catch then makes the whole call return null.
                        var lastCalDate = DateTime.Parse(client.Session.DeviceInfo.LastCalDate, System.Globalization.CultureInfo.InvariantCulture);

                        // Both BaselineStatus and OrigBaselineStatus come from Compensated, and
                        // OrigYScaleRange copies the Y bounds, keeping the file's values beside
                        // fields that may later be changed. When the first tick is NaN the axis
                        // minimum is used instead: a Y axis from -0.5 with no usable tick starts
                        // at -0.5.
                        IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry diagnosticTympanometry = new IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry
                        {
                            Ear = GetEar(dataGroup.EarSide),
                            ProbeTone = GetProbeTone(dataGroup.ProbeToneFrequency),
                            CreationDate = dataGroup.TestTime,
                            EarCanalVolumeOrC1 = earCanalVolumeOrC1,
                            GradientStatus = gradientStatus,
                            StartPressure = startPressure,
                            YAxisMinimum = yAxis.Min,
                            YAxisMaximum = yAxis.Max,
                            OrigYScaleRange = new IxtadorCore.Framework.ScaleRange(yAxis.Min, yAxis.Max),
                            YAxisFirstTick = Convert.ToDecimal(object.Equals(yAxisFirstTick, double.NaN) ? yAxis.Min : yAxisFirstTick),
                            YAxisTickInterval = ToTickInterval(yAxis.Labels.Positions.Values),
                            XAxisMinimum = xAxis.Min,
                            XAxisMaximum = xAxis.Max,
                            XAxisFirstTick = Convert.ToDecimal(object.Equals(xAxisFirstTick, double.NaN) ? xAxis.Min : xAxisFirstTick),
                            XAxisTickInterval = ToTickInterval(xAxis.Labels.Positions.Values),
                            AutoSequence = dataGroup.AutoSequence ? IxtadorCore.Domain.Model.OnOff.On : IxtadorCore.Domain.Model.OnOff.Off,
                            BaselineStatus = dataGroup.Compensated ? IxtadorCore.Domain.Model.OnOff.On : IxtadorCore.Domain.Model.OnOff.Off,
                            OrigBaselineStatus = dataGroup.Compensated ? IxtadorCore.Domain.Model.OnOff.On : IxtadorCore.Domain.Model.OnOff.Off,
                            InstrumentDescription = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.DeviceName),
                            InstrumentSerialNumber = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.Serial),
                            OriginatingDevice = IxtadorTympanometry.Domain.Model.TympanometerTypes.TympStarPro,
                            ProbeSerialNumber = client.Session.ProbeSerialNumber,
                            ExaminerName = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Examiner),
                            Reliability = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Reliability),
                            AdmittanceStatus = GetAdmittanceStatus(dataGroup.Admittance),
                            InstrumentCalibrationDate = lastCalDate
                        };

                        // Only the three named configurations are mapped. Any other value leaves
                        // BaselineConfiguration at the entity's default. object.Equals boxes both
                        // enum values and compares type and value.
                        if (object.Equals(dataGroup.BaselineConfiguration, Xml.Two_Zero.BaselineConfiguration.PositiveTail))
                        {
                            diagnosticTympanometry.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail;
                        }
                        else if (object.Equals(dataGroup.BaselineConfiguration, Xml.Two_Zero.BaselineConfiguration.NegativeTail))
                        {
                            diagnosticTympanometry.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.NegativeTail;
                        }
                        else if (object.Equals(dataGroup.BaselineConfiguration, Xml.Two_Zero.BaselineConfiguration.Auto))
                        {
                            diagnosticTympanometry.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.Auto;
                        }

                        // Pressure range and sweep rate are group-level settings, mapped once and
                        // copied onto every line of the group.
                        var pressureRange = GetPressureRange(dataGroup.PressureRange);
                        var sweepRate = GetSweepRate(dataGroup.SweepRate);

                        foreach (var diagItem in dataGroup.Items)
                        {
                            // The value is rounded to one decimal and replaced on each pass.
                            // Example: item volumes 0.83 then 1.27 leave 1.3 on the tympanometry.
                            diagnosticTympanometry.EarCanalVolumeOrC1 = Math.Round(diagItem.Volume, 1);

                            IxtadorTympanometry.Domain.ModelEntities.DiagnosticLine line = new IxtadorTympanometry.Domain.ModelEntities.DiagnosticLine()
                            {
                                TestDateTime = diagItem.TestTime,
                                Volume = diagItem.Volume,
                                VolumeGradient = diagItem.VolumeGradient,
                                PressureGradient = diagItem.PressureGradient,
                                GradientStatus = gradientStatus
                            };

                            // The switch follows the session-wide gradient setting, not anything
                            // on the item. Off clears the gradient, Ratio takes the volume
                            // gradient and TympWidth takes the pressure gradient. Any other value
                            // leaves Gradient as the initializer left it.
                            switch (axisGradient)
                            {
                                case Xml.Two_Zero.Gradient.Off:
                                    line.Gradient = null;
                                    break;
                                case Xml.Two_Zero.Gradient.Ratio:
                                    line.Gradient = (double)diagItem.VolumeGradient;
                                    break;
                                case Xml.Two_Zero.Gradient.TympWidth:
                                    line.Gradient = (double)diagItem.PressureGradient;
                                    break;
                            }

                            // Peaks are converted into a list first so the first one can be read
                            // for the summary before all of them are attached to the line.
                            List<IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak> peaks = new System.Collections.Generic.List<IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak>();
                            foreach (var peak in diagItem.Peaks)
                            {
                                peaks.Add(ToPeakPoint(peak));
                            }

                            line.AdmittanceStatus = GetAdmittanceStatus(dataGroup.Admittance);
                            // The first peak, in file order, gives the line's summary compliance
                            // and pressure. An item with no peaks leaves them unset.
                            if (peaks.Count > 0)
                            {
                                line.PeakCompliance = peaks[0].Impedance;
                                line.PeakPressure = peaks[0].Pressure;
                            }
                            line.PressureRange = pressureRange;
                            line.PressureRate = sweepRate;
                            line.SweepDirection = diagItem.TestDirection == Xml.Two_Zero.TestDirection.NegativeToPositive ? IxtadorTympanometry.Domain.Model.SweepDirection.NegativeToPositive : IxtadorTympanometry.Domain.Model.SweepDirection.PositiveToNegative;
                            // A missing tympanogram type element becomes an empty string rather
                            // than null, for both the Y type and subtype and the BG type.
                            line.TympanogramTypeY = diagItem.TympanogramTypeY != null ? diagItem.TympanogramTypeY.type : string.Empty;
                            line.TympanogramSubTypeY = diagItem.TympanogramTypeY != null ? diagItem.TympanogramTypeY.subtype : string.Empty;
                            line.TympanogramTypeBg = diagItem.TympanogramTypeBG != null ? diagItem.TympanogramTypeBG.type : string.Empty;

                            // Peaks are attached in file order, the same order that picked the
                            // summary peak above.
                            foreach (IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak peak in peaks)
                            {
                                line.Add(peak);
                            }

                            // ToXyPair returns null for some raw points, and those points are
                            // skipped, so a line can hold fewer points than the item supplied.
                            foreach (var rawPoint in ConvertPointsToList(diagItem.Points))
                            {
                                var pointXyPair = ToXyPair(rawPoint);

                                if (pointXyPair != null)
                                {
                                    line.Add(pointXyPair);
                                }
                            }

                            // The line is added only after its peaks and points are attached, so
                            // the tympanometry receives a complete line.
                            diagnosticTympanometry.Add(line);
                        }

                        // A selected group is added even when it has no items, giving a
                        // tympanometry with no lines and NaN ear canal volume.
                        results.Add(diagnosticTympanometry);
                    }
                }

                // Results keep the order of the groups in the data set.
                return results;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The stack trace and the exception type are
                // dropped.
                Logger.Error("FindDiagnosticTympanometries exception: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Builds a diagnostic tympanometry from a screener data group
        /// </summary>
        /// <param name="client">A TympStar client</param>
        /// <param name="dataGroup">TympStar data group</param>
        /// <returns>Generated DiagnosticTympanometry object</returns>
        private static IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry BuildScreeningTympanometries(Xml.Two_Zero.Client client, Xml.Two_Zero.TympanometryDataGroup dataGroup)
        {
            // There is no try/catch here, so exceptions, such as a null DataScaling or Items,
            // reach the caller. As in the diagnostic path, the loop below replaces this value with
            // the last item's rounded volume.
            double earCanalVolumeOrC1 = double.NaN;
            if (dataGroup.Items.Length != 0)
            {
                earCanalVolumeOrC1 = dataGroup.Items[0].Volume;
            }

            var yAxis = dataGroup.DataScaling.YAxisScaling;
            var xAxis = dataGroup.DataScaling.XAxisScaling;
            // The gradient comes from the screener settings rather than the diagnostic ones, and
            // the status is worked out per call instead of being shared across groups.
            var axisGradient = client.Session.TestDataSettings.ScreenerDataSettings.TympanometryDataSettings.Gradient;
            var gradientStatus = GetGradientStatus(axisGradient);
            var data = dataGroup.Items.FirstOrDefault();
            // A group with no items gets a null StartPressure rather than an exception.
            var startPressure = data != null ? new IxtadorCore.Framework.Pressure(data.StartPressure) : null;

            // Compared with the diagnostic path, tick intervals come from Ticks positions rather
            // than Labels positions. No first ticks, original Y scale range, probe serial number
            // or calibration date are set, and the lines carry no TestDateTime.
            IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry diagnosticTympanometry = new IxtadorTympanometry.Domain.ModelEntities.DiagnosticTympanometry
            {
                Ear = GetEar(dataGroup.EarSide),
                ProbeTone = GetProbeTone(dataGroup.ProbeToneFrequency),
                CreationDate = dataGroup.TestTime,
                EarCanalVolumeOrC1 = earCanalVolumeOrC1,
                GradientStatus = gradientStatus,
                StartPressure = startPressure,
                YAxisMinimum = yAxis.Min,
                YAxisMaximum = yAxis.Max,
                YAxisTickInterval = ToTickInterval(yAxis.Ticks.Positions.Values),
                XAxisMinimum = xAxis.Min,
                XAxisMaximum = xAxis.Max,
                XAxisTickInterval = ToTickInterval(xAxis.Ticks.Positions.Values),
                AutoSequence = dataGroup.AutoSequence ? IxtadorCore.Domain.Model.OnOff.On : IxtadorCore.Domain.Model.OnOff.Off,
                BaselineStatus = dataGroup.Compensated ? IxtadorCore.Domain.Model.OnOff.On : IxtadorCore.Domain.Model.OnOff.Off,
                OrigBaselineStatus = dataGroup.Compensated ? IxtadorCore.Domain.Model.OnOff.On : IxtadorCore.Domain.Model.OnOff.Off,
                InstrumentDescription = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.DeviceName),
                InstrumentSerialNumber = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.Serial),
                OriginatingDevice = IxtadorTympanometry.Domain.Model.TympanometerTypes.TympStarPro,
                ExaminerName = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Examiner),
                Reliability = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Reliability)
            };

            // Only PositiveTail, NegativeTail and Auto are mapped. Any other value keeps the
            // entity's default configuration.
            if (object.Equals(dataGroup.BaselineConfiguration, Xml.Two_Zero.BaselineConfiguration.PositiveTail))
            {
                diagnosticTympanometry.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail;
            }
            else if (object.Equals(dataGroup.BaselineConfiguration, Xml.Two_Zero.BaselineConfiguration.NegativeTail))
            {
                diagnosticTympanometry.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.NegativeTail;
            }
            else if (object.Equals(dataGroup.BaselineConfiguration, Xml.Two_Zero.BaselineConfiguration.Auto))
            {
                diagnosticTympanometry.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.Auto;
            }

            // Mapped once per group and copied onto every line the loop creates.
            var pressureRange = GetPressureRange(dataGroup.PressureRange);
            var sweepRate = GetSweepRate(dataGroup.SweepRate);

            foreach (var diagItem in dataGroup.Items)
            {
                // Each item overwrites the value, so the tympanometry ends with the last item's
                // volume rounded to one decimal place.
                diagnosticTympanometry.EarCanalVolumeOrC1 = Math.Round(diagItem.Volume, 1);

                IxtadorTympanometry.Domain.ModelEntities.DiagnosticLine line = new IxtadorTympanometry.Domain.ModelEntities.DiagnosticLine()
                {
                    Volume = diagItem.Volume,
                    VolumeGradient = diagItem.VolumeGradient,
                    PressureGradient = diagItem.PressureGradient,
                    Gradient = (double)diagItem.VolumeGradient,
                    GradientStatus = gradientStatus,
                    AdmittanceStatus = GetAdmittanceStatus(dataGroup.Admittance),
                    PressureRange = pressureRange,
                    PressureRate = sweepRate,
                    SweepDirection = diagItem.TestDirection == Xml.Two_Zero.TestDirection.NegativeToPositive ? IxtadorTympanometry.Domain.Model.SweepDirection.NegativeToPositive : IxtadorTympanometry.Domain.Model.SweepDirection.PositiveToNegative,
                    TympanogramTypeY = diagItem.TympanogramTypeY != null ? diagItem.TympanogramTypeY.type : string.Empty,
                    TympanogramSubTypeY = diagItem.TympanogramTypeY != null ? diagItem.TympanogramTypeY.subtype : string.Empty,
                    TympanogramTypeBg = diagItem.TympanogramTypeBG != null ? diagItem.TympanogramTypeBG.type : string.Empty
                };

                // Off clears the gradient, Ratio keeps the volume gradient and TympWidth switches
                // to the pressure gradient.
                switch (axisGradient)
                {
                    case Xml.Two_Zero.Gradient.Off:
                        line.Gradient = null;
                        break;
                    case Xml.Two_Zero.Gradient.Ratio:
                        line.Gradient = (double)diagItem.VolumeGradient;
                        break;
                    case Xml.Two_Zero.Gradient.TympWidth:
                        line.Gradient = (double)diagItem.PressureGradient;
                        break;
                }

                // Peaks are converted before being attached so the first one is available as the
                // line's summary.
                List<IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak> peaks = new System.Collections.Generic.List<IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak>();
                foreach (var peak in diagItem.Peaks)
                {
                    peaks.Add(ToPeakPoint(peak));
                }

                // The first peak, in the order the file gives them, becomes the line's summary
                // peak. An item with no peaks leaves the summary peak unset.
                if (peaks.Count > 0)
                {
                    line.PeakCompliance = peaks[0].Impedance;
                    line.PeakPressure = peaks[0].Pressure;
                }

                // Every converted peak is attached in file order, including the one used as the
                // summary.
                foreach (IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak peak in peaks)
                {
                    line.Add(peak);
                }

                // Raw points are flattened to a list first, and any that ToXyPair cannot convert
                // (null) are dropped without an error.
                foreach (var rawPoint in ConvertPointsToList(diagItem.Points))
                {
                    var pointXyPair = ToXyPair(rawPoint);

                    if (pointXyPair != null)
                    {
                        line.Add(pointXyPair);
                    }
                }

                // Each item adds exactly one line, so an item-less group returns a tympanometry
                // with no lines.
                diagnosticTympanometry.Add(line);
            }

            return diagnosticTympanometry;
        }

        #endregion
    }
}
