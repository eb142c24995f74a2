/*
 * Pairs a list of XyPair points with a HearingLossDegree, as a plain data holder with no behavior
 * of its own.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
	public class HearingLossBandViewModel
	{
		public List<XyPair> HearingLossBandData { get; set; }

		public HearingLossDegree HearingLossDegree { get; set; }
	}
}
