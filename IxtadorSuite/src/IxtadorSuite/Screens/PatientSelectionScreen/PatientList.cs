/*
 * Defines three named patient-list choices as static instances of the Enumeration base, each
 * pairing a fixed moniker with a localized resource phrase, and gives every instance its own
 * settable Selected flag.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
	public class PatientList : Enumeration<PatientList>
	{
        public PatientList(string moniker, string linguaFranca)
	        : base(moniker, linguaFranca)
	    {
	    }

		public bool Selected { get; set; }

        public static PatientList AudioStarProList = new PatientList("AudioStarProList", Properties.Resources.AudioStarProPatientListPhrase);
        public static PatientList TympStarProList = new PatientList("TympStarProList", Properties.Resources.TympStarProPatientListPhrase);
        public static PatientList PelloList = new PatientList("PelloList", Properties.Resources.PelloPatientListPhrase);
	}

}
