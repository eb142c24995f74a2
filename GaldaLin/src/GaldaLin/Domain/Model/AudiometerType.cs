/*
 * Enumerates the audiometer models as Enumeration values, each with a moniker and display text
 * from Resources, plus an Unknown entry for models outside the list.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
	public class AudiometerType : Enumeration<AudiometerType>
	{
		public static readonly AudiometerType Norrinix = new AudiometerType("Norrinix", Resources.Norrinix);
		public static readonly AudiometerType Beldevia = new AudiometerType("Beldevia", Resources.Beldevia);       
		public static readonly AudiometerType Audiostar = new AudiometerType("Audiostar", Resources.AudioStar);
		public static readonly AudiometerType AudioStarPro2 = new AudiometerType("AudioStarPro2", Resources.AudioStarPro2);
		public static readonly AudiometerType Pello = new AudiometerType("Pello", Resources.Pello);
		public static readonly AudiometerType Pello2 = new AudiometerType("Pello2", Resources.Pello2);
		public static readonly AudiometerType IxtadorAmtas = new AudiometerType("IxtadorAmtas", Resources.GSIAMTAS);
		/// <summary>
		/// Unknown takes an empty string as its display text instead of a resource string.
		/// </summary>
		public static readonly AudiometerType Unknown = new AudiometerType("Unknown", string.Empty);

        static AudiometerType()
		{
			// Beldevia is the default model, not Unknown.
			DefaultValue = Beldevia;
		}

		/// <summary>
		/// Being private, this constructor leaves the static fields above as the only instances
		/// this class creates.
		/// </summary>
		private AudiometerType(string moniker, string linguaFranca) : base(moniker, linguaFranca)
		{
		}
	}
}
