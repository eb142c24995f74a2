/*
 * Defines a fixed set of eight test families as instances of the Enumeration base. Each one pairs
 * a key such as "Multi-Hz" with a localized phrase from the resources, and the private constructor
 * limits the set to the static fields declared here.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	public sealed class TestFamily : Enumeration<TestFamily>
	{
		public static readonly TestFamily Audiometry;
		public static readonly TestFamily Tympanometry;
		public static readonly TestFamily WideBand;
		public static readonly TestFamily MultiHz;
		public static readonly TestFamily Reflex;
		public static readonly TestFamily Abr;
		public static readonly TestFamily OAE;
		public static readonly TestFamily Otoscopy;

		static TestFamily()
		{
			Audiometry = new TestFamily("Audiometry", Resources.AudiometryPhrase);
			Tympanometry = new TestFamily("Tympanometry", Resources.TympanometryPhrase);
			WideBand = new TestFamily("WideBand", Resources.WideBandPhrase);
			MultiHz = new TestFamily("Multi-Hz", Resources.MultiHertzPhrase);
			Reflex = new TestFamily("Reflex", Resources.ReflexPhrase);
			Abr = new TestFamily("Abr", Resources.AbrPhrase);
			OAE = new TestFamily("OAE", Resources.OAEPhrase);
			Otoscopy = new TestFamily("Otoscopy", Resources.OtoscopyPhrase);
			// Assigned last so it refers to the Audiometry instance already built above;
			// Audiometry becomes the default family.
			DefaultValue = Audiometry;
		}

		private TestFamily(string moniker, string linguaFranca)
			   : base(moniker, linguaFranca) { }

		public string Name => ToString();
	}
}
