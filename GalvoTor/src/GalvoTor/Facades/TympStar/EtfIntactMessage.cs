/*
 * Builds the ETF intact summary messages, one for each data group that has items. CreateMessages
 * walks the session's groups and constructs a message for each. The constructor derives header
 * fields from the group and its first item and creates an EtfIntactLine for each of up to three
 * items. It then queues XY graphical messages for all items, followed by an end-of-summary
 * message. GetMessagePart writes the header fields at fixed widths, appends each line's text and
 * closes with AddTail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using PressureRange = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange;

namespace ValbeLia.GalvoTor.Facades.TympStar
{
	public class EtfIntactMessage : TympStarMessageCommon
	{
	    private readonly ProbeToneFrequency probeTone;
	    private readonly double startPressure;
	    private readonly bool baselineStatus;
	    private readonly char gradientStatusLastTymp;
	    private readonly string ecvCi;
	    private readonly int numberOfLines;
	    private readonly int yAxisScale;
	    private readonly double? cursorXValue;
	    private readonly List<EtfIntactLine> lineData;

	    private EtfIntactMessage(Client client, EtfIntactDataGroup etfIntactDataGroup)
	        : base(client, 8, 4, etfIntactDataGroup.EarSide)
		{
		    probeTone = etfIntactDataGroup.ProbeToneFrequency;
			// CreateMessages skips groups without items, so First() finds one here.
			startPressure = etfIntactDataGroup.Items.First().StartPressure;

			var baseline = etfIntactDataGroup.Compensated;

            baselineStatus = etfIntactDataGroup.Compensated;
			gradientStatusLastTymp = '0';
			var firstEtfIntactData = etfIntactDataGroup.Items.FirstOrDefault();
			var ecv = firstEtfIntactData == null ? 0.0 : firstEtfIntactData.Volume; 
			// Volume is scaled to thousandths and truncated, not rounded: 0.8567 becomes 856. The
			// same ecv is passed to every line for compensation.
			ecvCi = FormatToLength((int)(ecv * 1000), 6, ' ');
			numberOfLines = etfIntactDataGroup.Items.Count();
			// At most three lines are sent; below, this count is replaced by the number of lines
			// that actually write text.
			if (numberOfLines > 3)
				numberOfLines = 3;

			var yAxisScaling = etfIntactDataGroup.DataScaling.YAxisScaling;
			// The header's y-axis scale is the index YAxisScale returns for the top of the group's
			// y-axis range.
			yAxisScale = YAxisScale.GetScaleIndex(yAxisScaling.Max);

		    Admittance admittance = etfIntactDataGroup.Admittance;
		    lineData = new List<EtfIntactLine>();
			if (etfIntactDataGroup.Items == null || !etfIntactDataGroup.Items.Any())
				return;

			int numberOfTmpData = etfIntactDataGroup.Items.Count();
			char pressureRangeStatus = etfIntactDataGroup.PressureRange == PressureRange.Normal
				? '0'
				: '1';
		    char pressureRateStatus = ' ';
		    // Only the first character of the sweep rate's invariant-culture text is examined: 50
		    // gives '5' and status '1', 100 gives '1' and status '0', 200 gives '2' and status
		    // '2', and 0.5 gives '0' and status '3'. Any other leading character leaves a space.
		    char pressureRateCheck = etfIntactDataGroup.SweepRate.ToString(CultureInfo.InvariantCulture)[0];
		    switch (pressureRateCheck)
		    {
			    case '0':
				    pressureRateStatus = '3';
				    break;
                case '1':
                    pressureRateStatus = '0';
                    break;
                case '2':
                    pressureRateStatus = '2';
                    break;
                case '5':
                    pressureRateStatus = '1';
                    break;
		    }
            
            // Takes the first AdmittanceStatus paired with the group's admittance, or the default
            // value when no pair matches; each line then maps it to its own status character.
            AdmittanceStatus admittanceStatus = TympStarMessageBase.AdmittanceStatusMapper
		        		.Where(tuple => Equals(tuple.Item1, etfIntactDataGroup.Admittance))
		        		.Select(tuple => tuple.Item2)
		        		.FirstOrDefault();

			for (int index = 0; index < 3; index++)
			{
				if (numberOfTmpData <= index)
					break;


			    EtfIntactData etfData = etfIntactDataGroup.Items[index];
                
				// The cursor value comes from the first peak measured at the group's admittance,
				// while EtfIntactLine itself uses the item's first peak; with no matching peak the
				// cursor stays null.
				TympanometryPeak peak = etfData.Peaks.FirstOrDefault(x => x.Admittance == admittance);
			    double? cursorValue = null;
			    if (peak != null)
			    {
			        PointConverters.Peak etfPeak = PointConverters.ToPeak(peak.Value);
			        cursorValue = etfPeak.Compliance;
			    }

			    // Line indices start at 1, so only the first item's line carries the status
			    // characters.
			    lineData.Add(new EtfIntactLine(etfData, index + 1, admittanceStatus, ecv, cursorValue, pressureRangeStatus, pressureRateStatus, baseline));
		    }

			// The header counts only the lines that write text; an item without peaks writes none.
			numberOfLines = lineData.Count(line => line.GetMessagePart() != null);

		    if (etfIntactDataGroup.Items != null)
			{
				AdmittanceStatus selectedAdimittance = TympStarMessageBase.AdmittanceStatusMapper
		        			.Where(tuple => Equals(tuple.Item1, admittance))
		        			.Select(tuple => tuple.Item2)
		        			.FirstOrDefault();

				// Graphical messages are built from every item, not just the three summary lines,
				// and are tagged with this message's test number.
				XyGraphicalMessges.AddRange(XyGraphicalMessage.BuildXyGraphicalMessages(etfIntactDataGroup.Items, this.TestNumber, selectedAdimittance));
			}
			// The end-of-summary message is appended last even when no graphical messages were
			// built.
			XyGraphicalMessges.Add(new EndOfSummaryMessage());
        }

		 

		/// <summary>
		/// Returns null when the session has no ETF intact data set. Otherwise it returns one
		/// message for each group with items, which may be an empty list.
		/// </summary>
		public static IEnumerable<TympStarMessageCommon> CreateMessages(Client client)
		{
            EtfIntactDataGroup[] etfIntactDataSet = client.Session.TestDataSet.EtfIntactDataSet;
			if(etfIntactDataSet == null)
                return null;

            var messages = new List<TympStarMessageCommon>();
			foreach (var etfIntactDataGroup in etfIntactDataSet)
			{
				if (etfIntactDataGroup.Items == null || !etfIntactDataGroup.Items.Any())
					continue;

				var imp = new EtfIntactMessage(client, etfIntactDataGroup);

				messages.Add(imp);
			}
			return messages;
		}

		public override string GetMessagePart()
		{
			var message = base.GetMessagePart();
		    // Header layout: the probe tone's integer value in 2 characters, start pressure in 4,
		    // '1' when compensated, the gradient status, the 6-character ecv, line count and
		    // y-axis scale in one character each, then cursor X in 5 with '-' as fill character.
		    message += FormatToLength((int) probeTone, 2, ' ');
		    message += FormatToLength(startPressure, 4, ' ');
		    message += (baselineStatus ? '1' : '0');
		    message += gradientStatusLastTymp;
		    message += ecvCi;
		    message += FormatToLength(numberOfLines, 1, ' ');
		    message += FormatToLength(yAxisScale, 1, ' ');
		    message += FormatToLength(cursorXValue, 5, '-');

		    if (lineData != null)
                message = lineData.Aggregate(message, (current, lin) => current + lin.GetMessagePart());

			return AddTail(message);
		}   
	}
}
