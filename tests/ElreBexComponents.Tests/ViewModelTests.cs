/*
 * Tests the view models behind report blocks against the session and report data a page is printed
 * with. The page number and line dash are read again on every access, so they follow later changes
 * to their configuration or report data. The one exception is the page number after Lock. The date
 * block falls back to the report time, and the approval block takes the examiner from the first
 * test that names one.
 */
using System;
using TestSupport;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using Xunit;

namespace ElreBexComponents.Tests
{
    /// <summary>
    /// What the blocks show on a report page, from the data the report is printed with.
    /// </summary>
    public class ViewModelTests
    {
        [Fact]
        public void ThePageNumberFollowsThePagesAndItsFormatUntilItIsLocked()
        {
            var report = new SessionData { ReportDataProvider = new ReportDataProvider() };
            report.ReportDataProvider.Page = "2";
            report.ReportDataProvider.TotalPages = "5";
            var configuration = new PageNumberConfiguration();
            // The view model keeps the configuration and report objects it is given. Later changes
            // to either show in PageNumber without building a new view model.
            var viewModel = new PageNumberViewModel(null, configuration, report, false);

            // With the default format, the page and the total pages both appear.
            Assert.Equal("Page 2 of 5", viewModel.PageNumber);
            configuration.PageNumberFormat = PageNumberFormat.PageNumber;
            report.ReportDataProvider.Page = "3";
            Assert.Equal("Page 3", viewModel.PageNumber);
            // After Lock, the page number is frozen: setting the page to 4 leaves "Page 3".
            viewModel.Lock();
            report.ReportDataProvider.Page = "4";
            Assert.Equal("Page 3", viewModel.PageNumber);
        }

        [Fact]
        public void TheLineDashFollowsItsDashAndGapLengths()
        {
            var configuration = new LineConfiguration { StrokeDashLength = 4, StrokeGapLength = 2 };
            var viewModel = new LineViewModel(configuration, new SessionData());

            // The dash and gap lengths are joined with a comma. The string is built again when the
            // gap changes to 5.
            Assert.Equal("4,2", viewModel.DashArray);
            configuration.StrokeGapLength = 5;
            Assert.Equal("4,5", viewModel.DashArray);
        }

        [Fact]
        public void ASessionWithoutCreationDateShowsTheReportTimeInTheChosenFormat()
        {
            var generated = new DateTime(2024, 3, 5, 14, 30, 0);
            // A CreationDate of DateTime.MinValue counts as no creation date. The block then shows
            // ReportGenerationTime instead.
            var report = new SessionData(new Session { CreationDate = DateTime.MinValue }) { ReportDataProvider = new ReportDataProvider() };
            report.ReportDataProvider.ReportGenerationTime = generated;
            var configuration = new SessionDateTimeConfiguration();
            var viewModel = new SessionDateTimeComponentViewModel(null, configuration, report);

            // ToShortDateString and ToShortTimeString follow the current culture. Comparing
            // against the same calls keeps the test free of any one culture's format.
            Assert.Equal(generated.ToShortDateString(), viewModel.DateTime);
            configuration.DateTimeOptions = DateTimeFormat.Time;
            Assert.Equal(generated.ToShortTimeString(), viewModel.DateTime);
        }

        [Fact]
        public void TheApprovalBlockSignsWithTheFirstTestThatNamesItsExaminer()
        {
            var session = new Session();
            // The first test's name is a single space, so it counts as no name. Its license "A-1"
            // is passed over as well, and both values come from the speech test.
            session.Add(new Test[]
            {
                new SoundAudiometry(TestType.PureToneLowFrequency) { ExaminerName = " ", ExaminerLicense = "A-1" },
                new Speech { ExaminerName = "Dr. Lee", ExaminerLicense = "S-2" }
            }, true);

            var viewModel = new ApprovalBlockViewModel(null, new ApprovalBlockConfiguration(), new SessionData(session));

            Assert.Equal("Dr. Lee", viewModel.ExaminerName);
            Assert.Equal("S-2", viewModel.ExaminerLicense);
        }

        [Fact]
        public void TheApprovalBlockPassesOverATestWithoutExaminerName()
        {
            var session = new Session();
            session.Add(new Test[]
            {
                new SoundAudiometry(TestType.PureToneLowFrequency) { ExaminerName = null },
                new Speech { ExaminerName = "Dr. Lee", ExaminerLicense = "S-2" }
            }, true);

            var viewModel = new ApprovalBlockViewModel(null, new ApprovalBlockConfiguration(), new SessionData(session));

            Assert.Equal("Dr. Lee", viewModel.ExaminerName);
        }
    }
}
