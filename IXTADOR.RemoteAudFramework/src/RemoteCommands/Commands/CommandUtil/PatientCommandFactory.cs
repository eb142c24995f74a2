/*
 * Builds a PatientCommand from a Patient element by copying the text of its child elements,
 * matched by exact name, into the matching string fields.
 */
using System.Linq;
using System.Xml.Linq;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    public class PatientCommandFactory : AbstractCommandFactory
    {
        public override SubCommand CreateSubCommand(XElement element)
        {
            var patientCommand = new PatientCommand();

            if (element.HasElements)
            {
                // Elements returns direct children only. Unknown names are skipped, a repeated
                // name overwrites the earlier value, and a missing child leaves its field at its
                // default. An element without children yields an unfilled PatientCommand.
                foreach (var childElement in element.Elements().ToList())
                {
                    if (childElement.Name.ToString().Equals("FirstName"))
                    {
                        patientCommand.FirstName= childElement.Value;
                    }

                    else if (childElement.Name.ToString().Equals("LastName"))
                    {
                        patientCommand.LastName = childElement.Value;
                    }

                    else if (childElement.Name.ToString().Equals("Gender"))
                    {
                        patientCommand.Gender = childElement.Value;
                    }

                    else if (childElement.Name.ToString().Equals("Id"))
                    {
                        patientCommand.Id = childElement.Value;
                    }

                    else if (childElement.Name.ToString().Equals("DateOfBirth"))
                    {
                        patientCommand.DateOfBirth = childElement.Value;
                    }

                    else if (childElement.Name.ToString().Equals("Guid"))
                    {
                        patientCommand.Guid = childElement.Value;
                    }

                }
            }
            return patientCommand;
        }
    }
}
