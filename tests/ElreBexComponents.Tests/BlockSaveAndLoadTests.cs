/*
 * Round-trip tests for report blocks. Each test sets some of a block's configuration away from its
 * defaults, passes the block through Plugins.SavedAndLoaded and compares the copy that comes back.
 * Field blocks are compared by the names of their selected options, in position order, through
 * Shown. That checks both which fields are shown and where they sit.
 */
using System.Linq;
using ValbeLia.AlriNex.Models.Components;
using ValbeLia.ElreBex.Model;
using ValbeLia.ElreBex.Model.Components;
using ValbeLia.ElreBex.Model.Configuration;
using Xunit;

namespace ElreBexComponents.Tests
{
    /// <summary>
    /// Each block, with settings other than its defaults, is saved into a template's XML and read
    /// back through the plug-ins' object factories.
    /// </summary>
    public class BlockSaveAndLoadTests
    {
        [Fact]
        public void TextLineAndPageNumberBlocksKeepTheirSettings()
        {
            var text = new TextComponent();
            text.Configuration.Text = "Hearing within normal limits";
            var line = new LineComponent();
            line.Configuration.Color = "#FF0000";
            line.Configuration.Thickness = 3;
            line.Configuration.StrokeDashLength = 4;
            line.Configuration.StrokeGapLength = 2;
            var pageNumber = new PageNumberComponent();
            pageNumber.Configuration.PageNumberFormat = PageNumberFormat.PageNumber;

            Assert.Equal("Hearing within normal limits", Plugins.SavedAndLoaded(text).Configuration.Text);
            var loadedLine = Plugins.SavedAndLoaded(line).Configuration;
            // Assert.Equal compares the object arrays element by element with Equals, so types
            // must match as well as values. Thickness has to come back as the integer 3, and the
            // dash and gap lengths as the doubles 4.0 and 2.0.
            Assert.Equal(new object[] { "#FF0000", 3, 4.0, 2.0 },
                new object[] { loadedLine.Color, loadedLine.Thickness, loadedLine.StrokeDashLength, loadedLine.StrokeGapLength });
            // Assert.Same needs the very same instance. Loading must therefore resolve the saved
            // format to the shared PageNumberFormat.PageNumber value, not an equal copy.
            Assert.Same(PageNumberFormat.PageNumber, Plugins.SavedAndLoaded(pageNumber).Configuration.PageNumberFormat);
        }

        [Fact]
        public void DateBlocksKeepTheirFormat()
        {
            var dateTime = new DateTimeComponent();
            dateTime.Configuration.DateTimeOptions = DateTimeFormat.Time;
            var sessionDateTime = new SessionDateTimeComponent();
            sessionDateTime.Configuration.DateTimeOptions = DateTimeFormat.DateAndTime;

            // As with the page number, the loaded formats must be the same shared DateTimeFormat
            // instances.
            Assert.Same(DateTimeFormat.Time, Plugins.SavedAndLoaded(dateTime).Configuration.DateTimeOptions);
            Assert.Same(DateTimeFormat.DateAndTime, Plugins.SavedAndLoaded(sessionDateTime).Configuration.DateTimeOptions);
        }

        [Fact]
        public void FieldBlocksKeepWhichFieldsShowAndTheirOrder()
        {
            // Phone is turned off and Email is turned on at position 6. The expected list places
            // Email after the four fields that stay shown.
            var facility = new FacilityInformationComponent();
            facility.Configuration.FacilityOptions.Phone.IsSelected = false;
            facility.Configuration.FacilityOptions.Email.IsSelected = true;
            facility.Configuration.FacilityOptions.Email.Position = 6;
            var patient = new PatientInformationComponent();
            patient.Configuration.PatientInformationOptions.Gender.IsSelected = false;
            patient.Configuration.PatientInformationOptions.Address1.IsSelected = true;
            patient.Configuration.PatientInformationOptions.Address1.Position = 7;
            // Field2 drops out, and Field4, moved to position 0, comes before Field3 in the loaded
            // order.
            var fields = new UserDefinedFieldsComponent();
            fields.Configuration.UserDefinedFieldsOptions.Field2.IsSelected = false;
            fields.Configuration.UserDefinedFieldsOptions.Field4.Position = 0;
            var approval = new ApprovalBlockComponent();
            approval.Configuration.ApprovalBlockOptions.Date.IsSelected = false;
            approval.Configuration.HorizontalAlignment = HAlignment.Right;

            var facilityOptions = Plugins.SavedAndLoaded(facility).Configuration.FacilityOptions;
            Assert.Equal(new[] { "Name", "Address1", "Address2", "CityStateZip", "Email" }, Shown(facilityOptions.OrderedOptions));
            var patientOptions = Plugins.SavedAndLoaded(patient).Configuration.PatientInformationOptions;
            // "Empty" is one of the option names, so it appears in the list like any other
            // selected field.
            Assert.Equal(new[] { "FirstNameLastName", "Id", "BirthDate", "Age", "Empty", "Address1" }, Shown(patientOptions.OrderedOptions));
            var fieldOptions = Plugins.SavedAndLoaded(fields).Configuration.UserDefinedFieldsOptions;
            Assert.Equal(new[] { "Field1", "Field4", "Field3" }, Shown(fieldOptions.OrderedOptions));
            var approvalConfiguration = Plugins.SavedAndLoaded(approval).Configuration;
            Assert.Same(HAlignment.Right, approvalConfiguration.HorizontalAlignment);
            // These options are taken in their stored order, not sorted by position. With Date
            // turned off, the three remaining names are expected.
            Assert.Equal(new[] { "ExaminerName", "ExaminerLicense", "Signoff" },
                approvalConfiguration.ApprovalBlockOptions.Options.Where(o => o.IsSelected).Select(o => o.Name));
        }

        [Fact]
        public void AGraphicKeepsItsPictureAndBlocksWithoutSettingsLoadAsThemselves()
        {
            // The bytes include 0 and 255, so both ends of the byte range must survive saving and
            // loading.
            var graphic = new GraphicComponent { GraphicRawImage = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0, 255 } };

            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0, 255 }, Plugins.SavedAndLoaded(graphic).GraphicRawImage);
            // These blocks have no settings to compare, so they only need to come back without an
            // exception.
            Plugins.SavedAndLoaded(new LogoComponent());
            Plugins.SavedAndLoaded(new ClinicalCommentsComponent());
            Plugins.SavedAndLoaded(new SessionCommentsComponent());
        }

        [Fact]
        public void TheOaeTestInformationBlockKeepsWhichFieldsShow()
        {
            // Instrument is turned off and Examiner turned on, one change in each direction, so a
            // loader that kept the defaults would fail both assertions.
            var oae = new OaeTestInformationComponent();
            oae.Configuration.TestInformationOptions.Instrument.IsSelected = false;
            oae.Configuration.TestInformationOptions.Examiner.IsSelected = true;

            var options = Plugins.SavedAndLoaded(oae).Configuration.TestInformationOptions;

            Assert.False(options.Instrument.IsSelected);
            Assert.True(options.Examiner.IsSelected);
        }

        /// <summary>
        /// OrderBy is stable, so options that share a position keep their order from
        /// OrderedOptions.
        /// </summary>
        private static string[] Shown(System.Collections.Generic.IEnumerable<ValbeLia.IxtadorCore.Framework.OrderedOption> options) =>
            options.Where(o => o.IsSelected).OrderBy(o => o.Position).Select(o => o.Name).ToArray();
    }
}
