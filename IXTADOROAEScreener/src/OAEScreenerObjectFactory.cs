/*
 * The static constructor builds an object factory once, mapping each serialized moniker to a
 * constructor that reads that type from an object source. The factory is exposed through Instance.
 * TeTest and DpTest records, test data and frequency labels written under these monikers are
 * rebuilt through it.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;

namespace ValbeLia.IxtadorOAEScreener
{
	public static class OAEScreenerObjectFactory
	{
		#region Construction
		static OAEScreenerObjectFactory()
		{
			instance = new ObjectFactory();
			instance.Add(TeTest.Moniker, (objectSource) => { return new TeTest(objectSource); });
			instance.Add(DpTest.Moniker, (objectSource) => { return new DpTest(objectSource); });
			instance.Add(TestData.Moniker, (objectSource) => { return new TestData(objectSource); });
			instance.Add(FrequencyLabel.Moniker, (objectSource) => { return new FrequencyLabel(objectSource); });
		}
		#endregion
		#region Instance
		public static IObjectFactory Instance { get { return instance; } }
		#endregion
		#region Implementation
		static readonly ObjectFactory instance;
		#endregion
	}
}
