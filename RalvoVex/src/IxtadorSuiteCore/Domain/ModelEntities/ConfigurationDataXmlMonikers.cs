/*
 * Gathers the XML names for the configuration export as string constants with no behaviour.
 * Element names come in groups of three per entity kind: a plural Exported name, a singular
 * Exported name and a bare name. The attribute names form one pool shared by all kinds. Because
 * these are const fields, their values are copied into calling assemblies when those are compiled,
 * so a changed value reaches another assembly only after it is rebuilt.
 */
namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    /// <summary>
    /// XML element and attribute names used when exporting physicians, examiners, reliabilities,
    /// locations and facilities. Changing a value means files written with the old name will no
    /// longer match.
    /// </summary>
    public class ConfigurationDataXmlMonikers
    {
        public const string ElementExportedPhysicians = "ExportedPhysicians";
        public const string ElementExportedPhysician = "ExportedPhysician";
        public const string ElementPhysician = "Physician";
        public const string ElementExportedExaminers = "ExportedExaminers";
        public const string ElementExportedExaminer = "ExportedExaminers";
        public const string ElementExaminer = "Examiner";
        public const string ElementExportedReliabilities = "ExportedReliabilities";
        public const string ElementExportedReliability = "ExportedReliability";
        public const string ElementReliability = "Reliability";
        public const string ElementExportedLocations = "ExportedLocations";
        public const string ElementExportedLocation = "ExportedLocation";
        public const string ElementLocation = "Location";
        public const string ElementExportedFacilities = "ExportedFacilities";
        public const string ElementExportedFacility = "ExportedFacility";
        public const string ElementFacility = "Facility";
        /// <summary>
        /// One attribute name set serves every entity kind, so renaming one of these changes it for
        /// each kind that writes it.
        /// </summary>
        public const string AttributeName = "Name";
        public const string AttributeLicense = "License";
        public const string AttributeEntityId = "EntityId";
        public const string AttributeAddress1 = "Address1";
        public const string AttributeAddress2 = "Address2";
        public const string AttributeCity = "City";
        public const string AttributeState = "State";
        public const string AttributeZip = "Zip";
        public const string AttributeCountry = "Country";
        public const string AttributePhone = "Phone";
        public const string AttributeFax = "Fax";
        public const string AttributeUrl = "Url";
        public const string AttributeEmail = "Email";
    }
}
