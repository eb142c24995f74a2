/*
 * Builds a name record from a first and a last name, given directly or read from a Client, and
 * writes them after the base part for 9 before adding the tail.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
    public class PatientNameMessage : TympStarMessageBase
    {
        private readonly string firstName;
        private readonly string lastName;

        public PatientNameMessage(string firstName, string lastName)
            : base(9)
        {
            this.firstName = firstName;
            this.lastName = lastName;
        }

        public PatientNameMessage(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Client client)
            : base(9)
        {
            firstName = client.FirstName;
            lastName = client.LastName;
        }

        public override string GetMessagePart()
        {
            var part = base.GetMessagePart();

            // The base part, first name, a space and last name are joined, then padded with spaces
            // to 45 characters in total. PadRight never shortens a longer string, and
            // string.Format writes a null name as empty.
            part = string.Format("{0}{1} {2}", part, firstName, lastName).PadRight(45);

            return AddTail(part);
        }
    }
}
