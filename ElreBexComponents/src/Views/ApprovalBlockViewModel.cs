/*
 * Builds the view model for a report's approval block. It picks one examiner name and license from
 * the tests recorded in the current session and exposes them as bindable properties, together with
 * the block's display options and horizontal alignment. The constructor creates the options and
 * examiner properties, then fills the examiner values through GetValues. It then links the
 * alignment to the approval block configuration through a holder and finally clears the
 * configuration's change flag. Property changes from both factories and the holder are routed to
 * OnPropertyChangedEvent. Change tracking is taken from the configuration alone, and Dispose
 * detaches the handlers and releases the factories.
 */
using System;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorOAEScreener.ModelEntity;

namespace ValbeLia.ElreBex.Views
{
    public class ApprovalBlockViewModel : ReportComponentViewModel
    {
        private readonly Property<string> examinerNameProperty;
        private readonly Property<string> examinerLicenseProperty;
        /// <summary>
        /// Kept so IsChanged, ResetIsChanged and Dispose can act on the configuration directly,
        /// next to the holder that wraps the same object.
        /// </summary>
        private readonly ApprovalBlockConfiguration approvalBlockConfiguration;
        private readonly Property<ApprovalBlockOptions> approvalBlockOptionsProperty;

        private readonly PrincipalProperty<ApprovalBlockConfiguration, HAlignment> horizontalAlignmentProperty;

        /// <summary>
        /// Wraps the configuration so the alignment property can be bound to it; its
        /// PropertyChanged is forwarded to OnPropertyChangedEvent and removed again in Dispose.
        /// </summary>
        private readonly PrincipalHolder<ApprovalBlockConfiguration> approvalBlockConfigurationHolder;

        private PropertyFactory<ApprovalBlockConfiguration> propertyFactory;
        private IDataProvider dataProvider;
        private PropertyFactory<ApprovalBlockViewModel, ApprovalBlockConfiguration> vmPropertyFactory;

        public ApprovalBlockViewModel(IReportComponentConfiguration componentConfiguration,
            ApprovalBlockConfiguration configuration, IDataProvider dataProvider) : base(componentConfiguration)
        {
            this.dataProvider = dataProvider;
            // Recorded for Dispose, which leaves the configuration undisposed when running at
            // design time.
            designMode = dataProvider.IsDesignTime;
            approvalBlockConfiguration = configuration;
            propertyFactory = new PropertyFactory<ApprovalBlockConfiguration>(OnPropertyChangedEvent);
            // Seeded once with the configuration's ApprovalBlockOptions; the four Option getters
            // below read their values through this property.
            propertyFactory.CreateProperty("ApprovalBlockOptions", out approvalBlockOptionsProperty,
                configuration.ApprovalBlockOptions);
            propertyFactory.CreateProperty(ExaminerNamePropertyName, out examinerNameProperty);
            propertyFactory.CreateProperty(ExaminerLicensePropertyName, out examinerLicenseProperty);
            // Must run after the two examiner properties exist, since GetValues writes into them.
            GetValues();
            //properties on configuration class
            approvalBlockConfigurationHolder = new PrincipalHolder<ApprovalBlockConfiguration>(configuration);
            approvalBlockConfigurationHolder.PropertyChanged += OnPropertyChangedEvent;
            vmPropertyFactory = new PropertyFactory<ApprovalBlockViewModel, ApprovalBlockConfiguration>(approvalBlockConfigurationHolder, OnPropertyChangedEvent);
            // Pairs this view model's HorizontalAlignment with the configuration's
            // HorizontalAlignment through the holder; the getter and setter below go through the
            // resulting property.
            vmPropertyFactory.CreateProperty(p => p.HorizontalAlignment, m => m.HorizontalAlignment, out horizontalAlignmentProperty);
            // Clears the configuration's change flag after all setup above, so IsChanged starts
            // from a reset state.
            ResetIsChanged();
        }

        #region Properties

        public string Header
        {
            get { return ""; }
        }

        public ApprovalBlockOptions ApprovalBlockOptions
        {
            get { return approvalBlockOptionsProperty.Value; }
        }

        public Option ExaminerNameOption
        {
            get { return approvalBlockOptionsProperty.Value.ExaminerName; }
        }

        /// <summary>
        /// Resolved from the ExaminerName expression so the name stays in step with the member; as
        /// a static initializer it is ready before the constructor passes it to the factory.
        /// </summary>
        private static readonly string ExaminerNamePropertyName =
            TypeUtil.GetPropertyName<ApprovalBlockViewModel>(x => x.ExaminerName);

        public string ExaminerName
        {
            get { return examinerNameProperty.Value; }
        }

        public Option ExaminerLicenseOption
        {
            get { return approvalBlockOptionsProperty.Value.ExaminerLicense; }
        }

        private static readonly string ExaminerLicensePropertyName =
            TypeUtil.GetPropertyName<ApprovalBlockViewModel>(x => x.ExaminerLicense);

        public string ExaminerLicense
        {
            get { return examinerLicenseProperty.Value; }
        }

        public Option SignoffOption
        {
            get { return approvalBlockOptionsProperty.Value.Signoff; }
        }

        public Option DateOption
        {
            get { return approvalBlockOptionsProperty.Value.Date; }
        }

        public HAlignment HorizontalAlignment
        {
            get { return horizontalAlignmentProperty.Value; }
            set { horizontalAlignmentProperty.Value = value; }
        }
        #endregion

        /// <summary>
        /// various shenanigans to get the name/license if we can
        /// </summary>
        private void GetValues()
        {
            //get examiner
            Test examinerTest = null;
            // Each test type is looked up once and its trimmed examiner name kept; the trimmed
            // names only decide which test wins and are not the values stored.
            var soundAudiometry = dataProvider.Session.FindTest<SoundAudiometry>();
            // The null-conditionals cover both a missing test and a test with a null
            // ExaminerName; either yields a null name here.
            var soundAudiometryName = soundAudiometry?.ExaminerName?.Trim();
            var speech = dataProvider.Session.FindTest<Speech>();
            var speechName = speech?.ExaminerName?.Trim();
            var audiometryClassification = dataProvider.Session.FindTest<AudiometryClassification>();
            var audClassificationName = audiometryClassification?.ExaminerName?.Trim();
            var diagnosticTymp = dataProvider.Session.FindTest<DiagnosticTympanometry>();
            var diagTympName = diagnosticTymp?.ExaminerName?.Trim();
            var screeningTymp = dataProvider.Session.FindTest<ScreeningTympanometry>();
            var screenTympName = screeningTymp?.ExaminerName?.Trim();
            var etfIntactTymp = dataProvider.Session.FindTest<EtfIntactTympanometry>();
            var etfIntactName = etfIntactTymp?.ExaminerName?.Trim();
            var etfPerforatedTymp = dataProvider.Session.FindTest<EtfPerforatedTympanometry>();
            var etfPerforatedName =  etfPerforatedTymp?.ExaminerName?.Trim();
            var etfPatulousTymp = dataProvider.Session.FindTest<EtfPatulousTympanometry>();
            var etfPatulousName = etfPatulousTymp?.ExaminerName?.Trim();
            var reflexTymp = dataProvider.Session.FindTest<ReflexTympanometry>();
            var reflexName = reflexTymp?.ExaminerName?.Trim();
            var decayTymp = dataProvider.Session.FindTest<DecayTympanometry>();
            var decayName = decayTymp?.ExaminerName?.Trim();
            var arltTymp = dataProvider.Session.FindTest<ArltTympanometry>();
            var arltName = arltTymp?.ExaminerName?.Trim();
            var wideBandTymp = dataProvider.Session.FindTest<WideBandTympanometry>();
            var wideBandName = wideBandTymp?.ExaminerName?.Trim();
            var multiHzTymp = dataProvider.Session.FindTest<MultiHzTympanometry>();
            var multiHzName = multiHzTymp?.ExaminerName?.Trim();
            var oaeScreenerTest = dataProvider.Session.FindTest<OAEScreenerTest>();
            var oaeScreenerName = oaeScreenerTest?.ExaminerName?.Trim();

            // Tests are tried in a fixed order, sound audiometry first and the OAE screener last,
            // and the first one present with a non-blank trimmed name supplies both name and
            // license. For example, if sound audiometry's name is only spaces and speech has a
            // name, speech is chosen and its license is used even when empty.
            if (soundAudiometry != null && !string.IsNullOrEmpty(soundAudiometryName))
            {
                examinerTest = soundAudiometry;
            }
            else if (speech != null && !string.IsNullOrEmpty(speechName))
            {
                examinerTest = speech;
            }
            else if (audiometryClassification != null && !string.IsNullOrEmpty(audClassificationName))
            {
                examinerTest = audiometryClassification;
            }
            else if (diagnosticTymp != null && !string.IsNullOrEmpty(diagTympName))
            {
                examinerTest = diagnosticTymp;
            }
            else if (screeningTymp != null && !string.IsNullOrEmpty(screenTympName))
            {
                examinerTest = screeningTymp;
            }
            else if (etfIntactTymp != null && !string.IsNullOrEmpty(etfIntactName))
            {
                examinerTest = etfIntactTymp;
            }
            else if (etfPerforatedTymp != null && !string.IsNullOrEmpty(etfPerforatedName))
            {
                examinerTest = etfPerforatedTymp;
            }
            else if (etfPatulousTymp != null && !string.IsNullOrEmpty(etfPatulousName))
            {
                examinerTest = etfPatulousTymp;
            }
            else if (reflexTymp != null && !string.IsNullOrEmpty(reflexName))
            {
                examinerTest = reflexTymp;
            }
            else if (decayTymp != null && !string.IsNullOrEmpty(decayName))
            {
                examinerTest = decayTymp;
            }
            else if (arltTymp != null && !string.IsNullOrEmpty(arltName))
            {
                examinerTest = arltTymp;
            }
            else if (wideBandTymp != null && !string.IsNullOrEmpty(wideBandName))
            {
                examinerTest = wideBandTymp;
            }
            else if (multiHzTymp != null && !string.IsNullOrEmpty(multiHzName))
            {
                examinerTest = multiHzTymp;
            }
            else if (oaeScreenerTest != null && !string.IsNullOrEmpty(oaeScreenerName))
            {
                examinerTest = oaeScreenerTest;
            }
            else
            {
                // When no test has a usable name, this falls back to sound audiometry, which may
                // be null or hold a blank name.
                examinerTest = soundAudiometry;
            }


            // examinerTest is null only when no test was picked and there is no sound audiometry
            // test; then both values become empty strings.
            if (examinerTest != null)
            {
                // Stores the untrimmed name; a null name or license becomes an empty string.
                examinerNameProperty.Value = examinerTest.ExaminerName ?? String.Empty;
                examinerLicenseProperty.Value = examinerTest.ExaminerLicense ?? String.Empty;
            }
            else
            {
                examinerNameProperty.Value = String.Empty;
                examinerLicenseProperty.Value = String.Empty;
            }
        }

        /// <summary>
        /// Reflects only the configuration's change state; the examiner values and options held
        /// here do not take part.
        /// </summary>
        public override bool IsChanged()
        {
            return approvalBlockConfiguration.IsChanged();
        }

        public void SaveChanges()
        {

        }

        /// <summary>
        /// Resets the configuration's change flag; the constructor calls this as its last step.
        /// </summary>
        public void ResetIsChanged()
        {
            approvalBlockConfiguration.ResetIsChanged();
        }

        /// <summary>
        /// Detaches the holder handler first and disposes the configuration only outside design
        /// time. It releases both factories before handing off to the base class.
        /// </summary>
        public override void Dispose()
        {
            approvalBlockConfigurationHolder.PropertyChanged -= OnPropertyChangedEvent;
            if (!designMode)
            {
                approvalBlockConfiguration.Dispose();
            }
            horizontalAlignmentProperty.PropertyChanged -= OnPropertyChangedEvent;
            propertyFactory.Dispose();
            vmPropertyFactory.Dispose();
            base.Dispose();
        }
    }
}
