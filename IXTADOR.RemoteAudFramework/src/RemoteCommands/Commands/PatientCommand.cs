/*
 * Sub-command carrying patient identity fields, all held as strings.
 */
namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    using System.Xml.Serialization;

    public class PatientCommand : SubCommand
    {
        public string FirstName
        {
            get; set;
        }

        public string LastName
        {
            get; set;
        }

        public string Gender
        {
            get; set;
        }

        public string Id
        {
            get;set;
        }

        public string DateOfBirth
        {
            get; set;
        }

        public string Guid
        {
            get;set;
        }
    }
}
