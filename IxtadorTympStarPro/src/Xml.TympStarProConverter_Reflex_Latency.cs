/*
 * Builds acoustic reflex latency results from a One_Two_One client's reflex latency data set,
 * returning null when that set is absent. Each data group looks up its time and admittance
 * scalings by probe tone frequency. One resolved x-axis value serves as both cursor and time base
 * for every result in the group. Each latency item becomes one ArltTympanometry, which receives
 * the item's latency points and an optional peak trace. When its chosen measurement is not None,
 * the result also gets one latency result per measured point and one calculated result per
 * calculated value.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
	public partial class TympStarProConverter
	{
		public static System.Collections.Generic.IEnumerable<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.ArltTympanometry> FindArltFromTSP1(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client client)
		{
			var dataSet = client?.Session?.TestDataSet?.ReflexLatencyDataSet;
			if (dataSet == null) return null;

			var reflexLatencyDataSettings = client.Session.TestDataSettings.ReflexLatencyDataSettings;
			var timeScalings = reflexLatencyDataSettings.TimeScalings;
			var admittanceScalings = reflexLatencyDataSettings.AdmittanceScalings;
			var admittanceInfo = reflexLatencyDataSettings.Admittance;
			var contralateralEarSide = GetContralateralEarSideFromTSP1(client.Session.TestDataSettings.TestDataContralateralEarSide);

			var list = new System.Collections.Generic.List<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.ArltTympanometry>();
			foreach (var dataGroup in dataSet)
			{
				var timeScaling = System.Linq.Enumerable.FirstOrDefault(timeScalings, x => object.Equals(x.ProbeToneFrequency, dataGroup.ProbeToneFrequency));
				// A positive scaling is converted to an int, so 500 gives 500; a missing or
				// non-positive one gives 1000. XAxisMaximum below instead falls back to 15000 when
				// no entry matches.
				var xAxis = timeScaling != null && timeScaling.Scaling > 0 ? System.Convert.ToInt32(timeScaling.Scaling) : 1000;

				var admittanceScaling = System.Linq.Enumerable.FirstOrDefault(admittanceScalings, x => object.Equals(x.ProbeToneFrequency, dataGroup.ProbeToneFrequency));
				var inversion = dataGroup.Inversions == null ? null :
					System.Linq.Enumerable.FirstOrDefault(dataGroup.Inversions, iv => iv.ProbeFrequency.Equals(dataGroup.ProbeToneFrequency));

				ValbeLia.IxtadorTympanometry.Domain.Model.YAxisScaleReflex yAxisScaling = null;
				if (admittanceScaling != null)
				{
					if (admittanceScaling.Scaling > 0)
						yAxisScaling = System.Linq.Enumerable.FirstOrDefault(ValbeLia.IxtadorCore.Framework.Enumeration<ValbeLia.IxtadorTympanometry.Domain.Model.YAxisScaleReflex>.Values, y => object.Equals(y.MaximumValue, admittanceScaling.Scaling));
					if (admittanceScaling.Scaling < 0)
						yAxisScaling = System.Linq.Enumerable.FirstOrDefault(ValbeLia.IxtadorCore.Framework.Enumeration<ValbeLia.IxtadorTympanometry.Domain.Model.YAxisScaleReflex>.Values, y => object.Equals(y.MinimumValue, admittanceScaling.Scaling));
				}
				if (yAxisScaling == null)
					yAxisScaling = ValbeLia.IxtadorCore.Framework.Enumeration<ValbeLia.IxtadorTympanometry.Domain.Model.YAxisScaleReflex>.DefaultValue;

				// A single Millisecond instance is shared by CursorXValue and Timebase of every
				// result in this group.
				var cursorX = new ValbeLia.IxtadorCore.Framework.Millisecond(xAxis);
				foreach (var latencyData in dataGroup.Items)
				{
					// peakPoint can be null; the trace further down is added only when it is not.
					var peakPoint = ToXyPair(latencyData.Peak);
					// The selected measurement is preferred, otherwise the first one. mdata is
					// null when Measurements is empty, and MeasurementType then becomes TympStar.
					var mdata = System.Linq.Enumerable.FirstOrDefault(latencyData.Measurements, m => m.Selected);
					if (mdata == null)
						mdata = System.Linq.Enumerable.FirstOrDefault(latencyData.Measurements);

					// CreationDate comes from the group's TestTime, so all items in a group share
					// it. MeasurementType is Norris only for a Norris measurement; any other case,
					// including no measurement, maps to TympStar.
					var instance = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.ArltTympanometry
					{
						CreationDate = dataGroup.TestTime,
						Ear = GetEarFromTSP1(dataGroup.EarSide),
						ProbeTone = GetProbeToneFromTSP1(dataGroup.ProbeToneFrequency),
						Activator = GetStimulusFromTSP1(latencyData.Stimulus),
						StimulusEarStatus = GetStimulusEarStatusFromTSP1(latencyData.StimulusEar, ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusType.Steady),
						OnDuration = new ValbeLia.IxtadorCore.Framework.Millisecond(latencyData.OnTime),
						InstrumentDescription = new ValbeLia.IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.DeviceName),
						InstrumentSerialNumber = new ValbeLia.IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.Serial),
						OriginatingDevice = ValbeLia.IxtadorTympanometry.Domain.Model.TympanometerTypes.TympStarPro,
						ProbeSerialNumber = client.Session.ProbeSerialNumber,
						ExaminerName = (string)new ValbeLia.IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Examiner),
						Reliability = (string)new ValbeLia.IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Reliability),
						Pressure = new ValbeLia.IxtadorCore.Framework.Pressure((int)latencyData.Pressure),
						YAxisMinimum = yAxisScaling.MinimumValue,
						YAxisMaximum = yAxisScaling.MaximumValue,
						XAxisMaximum = timeScaling == null ? 15000.0 : timeScaling.Scaling,
						CursorXValue = cursorX,
						Timebase = cursorX,
						AdmittanceStatus = GetAdmittanceStatusFromTSP1(admittanceInfo),
						NumberAveraged = latencyData.NumberOfAverages,
						PrestimulusTime = new ValbeLia.IxtadorCore.Framework.Millisecond(latencyData.PreStimulusTime),
						MeasurementType = mdata?.Name == ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.MeasurementType.Norris ? ValbeLia.IxtadorTympanometry.Domain.Model.LatencyMeasurementType.Norris : ValbeLia.IxtadorTympanometry.Domain.Model.LatencyMeasurementType.TympStar,
						Inverted = inversion != null && inversion.Inverted,
						PeakPoint = peakPoint,
						ContralateralEarSide = contralateralEarSide
					};
					// The points are materialized once because the list is both added to the
					// result and searched by GetYValueForTSPro for each measured point.
					var points = System.Linq.Enumerable.ToList(ToLatencyPoint(latencyData.Points));
					instance.Add(points);
					if (peakPoint != null && !double.IsNaN(latencyData.IntensityLevel))
						instance.Add(new ValbeLia.IxtadorTympanometry.Domain.Model.Trace(new ValbeLia.IxtadorCore.Domain.Model.Decibel(latencyData.IntensityLevel), peakPoint.Y));

					// A measurement named None, or no measurement at all, adds neither measured
					// points nor calculated values.
					if (mdata != null && mdata.Name != ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.MeasurementType.None)
					{
						foreach (var mdataMeasuredPoint in mdata.MeasuredPoints)
						{
							var label = GetLatencyLabelFromTSP1(mdataMeasuredPoint.Label);
							var stimulusEvent = GetStimulusEventFromTSP1(mdataMeasuredPoint.TimeFromStimulus);

							ValbeLia.IxtadorTympanometry.Domain.ModelEntities.LatencyResult result;
							// yValue stays NaN unless TotalTime parses to something other than -1.
							// For example, "120" looks up the Y value at 120 within the points.
							double yValue = double.NaN;
							int totalTime;
							if (ValbeLia.IxtadorCore.Util.ParseUtil.TryParseInt(mdataMeasuredPoint.TotalTime, out totalTime))
							{
								if (totalTime != -1)
								{
									yValue = ValbeLia.IxtadorTympanometry.Domain.ImmittanceCalculator.GetYValueForTSPro(points, totalTime);
								}
							}

							// A Time that parses and is not -1, such as "8", yields a full result
							// carrying time, total time and Y value. Otherwise the result holds
							// only the label, stimulus event and event argument. The total time is
							// wrapped from whatever totalTime holds, even when its parse failed or
							// gave -1.
							if (ValbeLia.IxtadorCore.Util.ParseUtil.TryParseInt(mdataMeasuredPoint.Time, out var time))
							{
								if (time != -1)
								{
									var totalTimeMilliseconds = new ValbeLia.IxtadorCore.Framework.Millisecond(totalTime);
									result = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.LatencyResult(label, time, stimulusEvent, mdataMeasuredPoint.EventArg, null, totalTimeMilliseconds, yValue);
								}
								else
								{
									result = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.LatencyResult(label, stimulusEvent, mdataMeasuredPoint.EventArg, null);
								}
							}
							else
							{
								result = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.LatencyResult(label, stimulusEvent, mdataMeasuredPoint.EventArg, null);
							}
							instance.Add(result);
						}

						foreach (var calculatedValue in mdata.CalculatedValues)
						{
							var latencyLabel = GetLatencyLabelFromTSP1(calculatedValue.Label);
							var latencyLabel2 = GetLatencyLabelFromTSP1(calculatedValue.First);
							var latencyLabel3 = GetLatencyLabelFromTSP1(calculatedValue.Second);
							ValbeLia.IxtadorTympanometry.Domain.ModelEntities.CalculatedLatencyResult result;
							if (ValbeLia.IxtadorCore.Util.ParseUtil.TryParseInt(calculatedValue.Time, out var time))
							{
								if (time != -1)
								{
									// The expression lists the Second label before the operator
									// and the First label after it. For example, operator "-"
									// gives "Second-First" in LinguaFranca text.
									result = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.CalculatedLatencyResult(latencyLabel, time, $"{latencyLabel3.LinguaFranca}{calculatedValue.Operator}{latencyLabel2.LinguaFranca}", null);
								}
								else
								{
									// A Time of -1 or an unparseable one keeps only the label.
									result = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.CalculatedLatencyResult(latencyLabel);
								}
							}
							else
							{
								result = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.CalculatedLatencyResult(latencyLabel);
							}
							instance.Add(result);
						}
					}

					// Every latency item adds exactly one result, so the list has one entry per
					// item across all groups.
					list.Add(instance);
				}
			}
			return list;
		}
	}
}
