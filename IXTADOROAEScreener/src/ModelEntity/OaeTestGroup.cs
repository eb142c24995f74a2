/*
 * Groups OAE screener tests into test entries keyed by protocol and instrument serial number, and
 * optionally by day. GetTestGroups builds one group for each distinct key, IsSameKind compares the
 * same fields, and Clone copies them along with IsTeTest. The dated constructor drops the time of
 * day, so groups from the same day compare as equal.
 */
#region Using

using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Domain.Model;
using System;

using ValbeLia.IxtadorCore.Framework;
using System.Linq;
using System.Collections.Generic;

using System.Text;

#endregion Using

namespace ValbeLia.IxtadorOAEScreener.ModelEntity
{
	/// <summary>
	/// Define a test group for OaeScreener PPP.
	/// </summary>
	public class OaeTestGroup : Test
	{
		#region Public Constructors
		public OaeTestGroup(string protocol, string instrumentSn)
		{
			InstrumentSerialNumber = ShortText.Convert(instrumentSn);
			this.Protocol = protocol;
		}

		public OaeTestGroup(string protocol, DateTime date, string instrumentSn)
			: this (protocol, instrumentSn)
		{
			// Clear the time component
			CreationDate = date.Date;
		}

		#endregion Public Constructors
		#region Public Properties

		public bool IsTeTest { get; set; }

		public string Protocol { get; set; }

		public override string TestDescription
		{
			get
			{
				return Protocol;
			}
		}

		#endregion Public Properties

		#region Public Methods
		public void ResetEntityId(Guid guid)
		{
			entityId = guid;
		}

		public override ITest Clone()
		{
			return new OaeTestGroup(Protocol, CreationDate, (string)InstrumentSerialNumber) { IsTeTest = IsTeTest };
		}

		public override bool IsSameKind(IKind other)
		{
			var t = other as OaeTestGroup;
			// A null value or a value of another type gives false. Otherwise the protocol,
			// creation date and serial number must all match.
			return t != null && t.Protocol == Protocol
							 && t.CreationDate == CreationDate
							 && t.InstrumentSerialNumber.Equals(InstrumentSerialNumber);
		}

		public static List<OaeTestGroup> GetTestGroups(List<OAEScreenerTest> oaeTests, bool useTestDate = true)
		{
			// A null or empty list gives an empty list.
			if ((oaeTests == null) || !oaeTests.Any())
				return new List<OaeTestGroup> { };
			// Tests with equal Protocol, ShortDate and InstrumentSerialNo share one group.
			if (useTestDate)
				return oaeTests.GroupBy(test => new { test.Protocol, test.ShortDate, test.InstrumentSerialNo })
							.Select(ts => new OaeTestGroup(ts.Key.Protocol, ts.Key.ShortDate, ts.Key.InstrumentSerialNo))
							.ToList();
			// The date is ignored here, and this constructor does not set CreationDate.
			return oaeTests.GroupBy(test => new { test.Protocol, test.InstrumentSerialNo })
							.Select(ts => new OaeTestGroup (ts.Key.Protocol, ts.Key.InstrumentSerialNo))
							.ToList();
		}
		#endregion Public Methods
	}
}
