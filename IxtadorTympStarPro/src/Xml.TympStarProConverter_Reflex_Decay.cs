/*
 * Builds decay-reflex results from a Two_Zero client's reflex decay data set. Each data group
 * shares one probe tone, so the time and admittance scalings are looked up by that tone's
 * frequency, and the cursor and y-axis range fall back to defaults when no usable entry exists.
 * Each decay item in a group then becomes one DecayTympanometry, with its points converted to
 * ReflexPoints and added as XY pairs. An item whose Peak or Decay cannot be converted is logged
 * and left out.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
	public partial class TympStarProConverter
	{
		/// <summary>
		/// Returns null, not an empty list, when the client, session, test data set or decay data
		/// set is null. After that check, TestDataSettings and ReflexDecayDataSettings are
		/// dereferenced directly, so they must be present whenever the data set is.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DecayTympanometry> FindDecayReflex(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client client)
		{
			var dataSet = client?.Session?.TestDataSet?.ReflexDecayDataSet;
			if (dataSet == null) return null;

			var timeScalings = client.Session.TestDataSettings.ReflexDecayDataSettings.TimeScalings;
			var admittanceScalings = client.Session.TestDataSettings.ReflexDecayDataSettings.AdmittanceScalings;
			var admittanceInfo = client.Session.TestDataSettings.ReflexDecayDataSettings.Admittance;
			var contralateralEarSide = GetContralateralEarSide(client.Session.TestDataSettings.TestDataContralateralEarSide);

			var list = new System.Collections.Generic.List<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DecayTympanometry>();
			foreach (var dataGroup in dataSet)
			{
				// Matching uses object.Equals on the probe tone frequency. With no match the
				// result is null, which the cursor, X axis and inversion logic below each handle.
				var timeScaling = System.Linq.Enumerable.FirstOrDefault(timeScalings, x => object.Equals(x.ProbeToneFrequency, dataGroup.ProbeToneFrequency));
				var inversion = dataGroup.Inversions == null ? null :
					System.Linq.Enumerable.FirstOrDefault(dataGroup.Inversions, iv => iv.ProbeFrequency.Equals(dataGroup.ProbeToneFrequency));

				ValbeLia.IxtadorCore.Framework.Millisecond cursorXValue = null;

				// Only a positive scaling sets the cursor: for example, 3000 gives a 3000 ms
				// cursor, while 0, a negative value or no matching entry leaves it null for the
				// 15000 ms fallback.
				if (timeScaling != null && timeScaling.Scaling > 0)
				{
					cursorXValue = new ValbeLia.IxtadorCore.Framework.Millisecond(System.Convert.ToInt32(timeScaling.Scaling));
				}

				if (cursorXValue == null)
				{
					cursorXValue = new ValbeLia.IxtadorCore.Framework.Millisecond(15000);
				}

				var admittanceScaling = System.Linq.Enumerable.FirstOrDefault(admittanceScalings, x => object.Equals(x.ProbeToneFrequency, dataGroup.ProbeToneFrequency));

				ValbeLia.IxtadorTympanometry.Domain.Model.YAxisScaleReflex yAxisScaling = null;
				if (admittanceScaling != null)
				{
					// A positive scaling is matched against each scale's MaximumValue and a
					// negative one against its MinimumValue, by exact equality. Zero, or a value
					// no scale has, ends in the enumeration's default scale.
					if (admittanceScaling.Scaling > 0)
						yAxisScaling = System.Linq.Enumerable.FirstOrDefault(ValbeLia.IxtadorCore.Framework.Enumeration<ValbeLia.IxtadorTympanometry.Domain.Model.YAxisScaleReflex>.Values, y => object.Equals(y.MaximumValue, admittanceScaling.Scaling));
					if (admittanceScaling.Scaling < 0)
						yAxisScaling = System.Linq.Enumerable.FirstOrDefault(ValbeLia.IxtadorCore.Framework.Enumeration<ValbeLia.IxtadorTympanometry.Domain.Model.YAxisScaleReflex>.Values, y => object.Equals(y.MinimumValue, admittanceScaling.Scaling));
				}
				if (yAxisScaling == null)
					yAxisScaling = ValbeLia.IxtadorCore.Framework.Enumeration<ValbeLia.IxtadorTympanometry.Domain.Model.YAxisScaleReflex>.DefaultValue;

				foreach (var decayData in dataGroup.Items)
				{
					var graphList = new System.Collections.Generic.List<ReflexPoint>();
					// Points that ToReflexPoint cannot convert are dropped without a log entry, so
					// graphList may be shorter than the source or empty.
					foreach (var point in ConvertPointsToList(decayData.Points))
					{
						var reflexPoint = ToReflexPoint(point);
						if (reflexPoint != null)
							graphList.Add(reflexPoint);
					}

					// The last kept point's time sets the time base. With no points, 1500 ms is
					// used instead.
					var onTime = System.Linq.Enumerable.Any(graphList) ? System.Linq.Enumerable.Last(graphList).Time : new ValbeLia.IxtadorCore.Framework.Millisecond(1500);

					// Only the current item is skipped here; the remaining items of the group are
					// still converted.
					var peak = ToReflexPoint(decayData.Peak);
					if (peak == null)
					{
						Logger.Warn("ToReflexPoint returned null for decayData.Peak");
						continue;
					}
					var decay = ToReflexPoint(decayData.Decay);
					if (decay == null)
					{
						Logger.Warn("ToReflexPoint returned null for decayData.Decay");
						continue;
					}
					// XAxisMaximum takes the raw scaling whenever a matching entry exists, while
					// CursorXValue was replaced by 15000 for non-positive values, so the two can
					// differ. FiftyPercentDecayTime is the time of the converted Decay point.
					var decayTympanometry = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DecayTympanometry
					{
						CreationDate = decayData.TestTime,
						Ear = GetEar(dataGroup.EarSide),
						ProbeTone = GetProbeTone(dataGroup.ProbeToneFrequency),
						Activator = GetStimulus(decayData.Stimulus),
						StimulusEarStatus = GetStimulusEarStatus(decayData.StimulusEar, ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType.Steady),
						OnDuration = new ValbeLia.IxtadorCore.Framework.Millisecond(decayData.OnTime),
						InstrumentDescription = new ValbeLia.IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.DeviceName),
						InstrumentSerialNumber = new ValbeLia.IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.Serial),
						OriginatingDevice = ValbeLia.IxtadorTympanometry.Domain.Model.TympanometerTypes.TympStarPro,
						ProbeSerialNumber = client.Session.ProbeSerialNumber,
						ExaminerName = (string)new ValbeLia.IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Examiner),
						Reliability = (string)new ValbeLia.IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Reliability),
						Pressure = new ValbeLia.IxtadorCore.Framework.Pressure((int)decayData.Pressure),
						Timebase = CalculateTimeBase(onTime.Value),
						FiftyPercentDecayTime = decay.Time,
						YAxisMinimum = yAxisScaling.MinimumValue,
						YAxisMaximum = yAxisScaling.MaximumValue,
						XAxisMaximum = timeScaling == null ? 15000.0 : timeScaling.Scaling,
						CursorXValue = cursorXValue,
						AdmittanceStatus = GetAdmittanceStatus(admittanceInfo),
						Inverted = inversion != null && inversion.Inverted,
						ReflexResult = GetReflexTestResults(dataGroup.ReflexResult),
						ContralateralEarSide = contralateralEarSide
					};

					// The trace pairs the intensity with the peak's immittance. That immittance
					// depends on AdmittanceStatus, which the initializer above has already set. A
					// NaN intensity means no trace is added.
					if (!double.IsNaN(decayData.IntensityLevel))
						decayTympanometry.Add(new ValbeLia.IxtadorTympanometry.Domain.Model.Trace(new ValbeLia.IxtadorCore.Domain.Model.Decibel(decayData.IntensityLevel), ValbeLia.IxtadorTympanometry.Domain.ImmittanceCalculator.GetImmittance(peak.Impedance, peak.Phase, decayTympanometry.AdmittanceStatus)));

					// Points are added in source order as (time, impedance, phase).
					foreach (var item in graphList)
					{
						decayTympanometry.Add(new ValbeLia.IxtadorCore.Domain.Model.XyPair(item.Time.Value, item.Impedance, item.Phase));
					}

					list.Add(decayTympanometry);
				}
			}
			return list;
		}
	}
}
