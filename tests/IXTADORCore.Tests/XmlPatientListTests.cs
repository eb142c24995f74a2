/*
 * Builds an XmlPatientList, serializes it to an XmlDocument and checks it against its schema.
 * ValidatePatientList returns null for a valid document and non-null otherwise. Fields without a
 * value must leave no element.
 */
using TestSupport;
using System;
using System.Linq;
using System.Xml;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Xml;
using Xunit;

namespace IXTADORCore.Tests
{
    public class XmlPatientListTests
    {
        static XmlPatientListTests() => MonoWpfTypes.Register();

        [Fact]
        public void APatientListHoldsEachPatientWithOrWithoutGenderAndPassesItsSchema()
        {
            var list = new XmlPatientList();
            var id = Guid.NewGuid();
            list.AddPatient(new PatientDemographics
            {
                EntityId = id,
                Identifier = new ShortText("P-7"),
                FirstName = new ShortText("Ann"),
                LastName = new ShortText("Lee"),
                Gender = Gender.Female,
                Birthdate = new DateTime(1961, 3, 4)
            });
            // This patient has no Gender set, so its serialized element must have no Gender child.
            list.AddPatient(new PatientDemographics { FirstName = new ShortText("Bo"), LastName = new ShortText("Kim") });

            var document = list.Serialize();

            Assert.Null(XmlPatientList.ValidatePatientList(document));
            var patients = document.SelectNodes("/PatientList/Patient");
            // Each listed field is read from the first patient's child element. The birthdate must
            // be written in year-month-day form.
            Assert.Equal(new[] { id.ToString(), "P-7", "Lee", "Female", "1961-03-04" },
                new[] { "EntityId", "Identifier", "LastName", "Gender", "Birthdate" }.Select(name => patients[0][name].InnerText));
            Assert.Equal("Kim", patients[1]["LastName"].InnerText);
            Assert.Null(patients[1]["Gender"]);
        }

        [Theory]
        [InlineData("<PatientList><Patient><EntityId>4f1c2a6e-0d0b-4d55-9a51-1c5b2e3f4a5b</EntityId><FirstName>Ann</FirstName><LastName>Lee</LastName><Birthdate>04/03/1961</Birthdate></Patient></PatientList>")]
        [InlineData("<PatientList><Patient><EntityId>4f1c2a6e-0d0b-4d55-9a51-1c5b2e3f4a5b</EntityId><FirstName>Ann</FirstName><Birthdate>1961-03-04</Birthdate></Patient></PatientList>")]
        public void AListThatBreaksTheSchemaIsRefused(string xml)
        {
            // One row writes its birthdate in another form and the other lacks LastName, and both
            // must be refused by the schema.
            var document = new XmlDocument();
            document.LoadXml(xml);

            Assert.NotNull(XmlPatientList.ValidatePatientList(document));
        }
    }
}
