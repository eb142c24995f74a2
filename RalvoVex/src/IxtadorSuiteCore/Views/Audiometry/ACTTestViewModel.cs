/*
 * Turns the session's acoustic contrast threshold into one display string, ACTTestData, which ends
 * in the unit dB nCL. It also holds a label alignment and a font size for the view. Both
 * constructors pick a session holder, subscribe to its changes and to its Tests collection, and
 * call UpdateData, so the string is rebuilt whenever the session or its tests change. A threshold
 * on the device audiometry session takes precedence. Otherwise a stored
 * AcousticContrastThresholdTest is used, and only for sessions flagged IsSessionFromNoah.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    public class ACTTestViewModel : ViewModel
    {
        public static readonly string ACTTestDataPropertyName = GetPropertyName(x => x.ACTTestData);
        public static readonly string ActTestLabelHorizontalAlignmentPropertyName = GetPropertyName(x => x.ActTestLabelHorizontalAlignment);
        public static readonly string ACTDisplayFontSizePropertyName = GetPropertyName(x => x.ACTDisplayFontSize);

        private readonly PrincipalHolder<Session> sessionHolder;
        /// <summary>
        /// Appended to every formatted threshold and to the blank placeholder, but not to the
        /// unable-to-determine phrase.
        /// </summary>
        private const string ACTThresholdUnit = "dB nCL";
        private readonly IDataProvider dataProvider;
        private ACTTestConfiguration actTestconfiguration;
        private readonly bool designMode;
        private readonly TestType testType;

        private readonly PropertyFactory<ACTTestViewModel> propertyFactory;

        private readonly Property<string> actTestDataProperty;

        private readonly Property<System.Windows.HorizontalAlignment> actTestLabelHorizontalAlignmentProperty;
        private readonly Property<int> actDisplayFontSizeProperty;

        public ACTTestViewModel(ACTTestConfiguration configuration, IDataProvider dataProvider, TestType testType, bool designMode, System.Windows.HorizontalAlignment actTestLabelHorizontalAlignment)
        {
            this.testType = testType;
            this.designMode = designMode;
            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));
            actTestconfiguration = configuration;
            // The factory routes changes of the three backing properties to OnPropertyChangedEvent
            // so bindings see them. It has to exist before the CreateProperty calls that follow.
            propertyFactory = new PropertyFactory<ACTTestViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ACTTestDataPropertyName, out actTestDataProperty, string.Empty);
            propertyFactory.CreateProperty(ActTestLabelHorizontalAlignmentPropertyName, out actTestLabelHorizontalAlignmentProperty, actTestLabelHorizontalAlignment);
            // This constructor defaults the font size to 11, while the holder-based constructor
            // uses 15.
            propertyFactory.CreateProperty(ACTDisplayFontSizePropertyName, out actDisplayFontSizeProperty, 11);
            // With no fixed Session, the data provider's live SessionHolder is shared, so a
            // swapped session is followed. Otherwise the fixed session is wrapped in a holder of
            // its own.
            sessionHolder = dataProvider.Session == null
                ? dataProvider.SessionHolder
                : new PrincipalHolder<Session>(dataProvider.Session);
            sessionHolder.PropertyChanged += SessionHolderOnPropertyChanged;
            sessionHolder.Add(x => x.Tests, OnSessionTestsChanged);
            UpdateData();
        }

        /// <summary>
        /// Takes a ready session holder and needs no data provider, so the configuration stays
        /// null.
        /// </summary>
        public ACTTestViewModel(PrincipalHolder<Session> session, TestType testType, bool designMode, System.Windows.HorizontalAlignment actTestLabelHorizontalAlignment)
        {
            this.testType = testType;
            this.designMode = designMode;
            actTestconfiguration = null;
            propertyFactory = new PropertyFactory<ACTTestViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(ACTTestDataPropertyName, out actTestDataProperty, string.Empty);
            propertyFactory.CreateProperty(ActTestLabelHorizontalAlignmentPropertyName, out actTestLabelHorizontalAlignmentProperty, actTestLabelHorizontalAlignment);
            propertyFactory.CreateProperty(ACTDisplayFontSizePropertyName, out actDisplayFontSizeProperty, 15);
            sessionHolder = session;
            sessionHolder.PropertyChanged += SessionHolderOnPropertyChanged;
            sessionHolder.Add(x => x.Tests, OnSessionTestsChanged);
            UpdateData();
        }

        public string ACTTestData
        {
            get { return actTestDataProperty.Value; }
            set { actTestDataProperty.Value = value; }
        }

        public System.Windows.HorizontalAlignment ActTestLabelHorizontalAlignment
        {
            get { return actTestLabelHorizontalAlignmentProperty.Value; }
            set { actTestLabelHorizontalAlignmentProperty.Value = value; }
        }

        public int ACTDisplayFontSize
        {
            get { return actDisplayFontSizeProperty.Value; }
            set { actDisplayFontSizeProperty.Value = value; }
        }

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ACTTestViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void SessionHolderOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateData();
        }

        private void OnSessionTestsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateData();
        }

        public void UpdateData()
        {
            var session = sessionHolder.Principal;
            // Has no value when there is no session, when the device session, AudData or ACTData
            // is missing, or when no threshold was recorded.
            var ACTThreshold = session?.SpiritIIAudData.DeviceAudSession?.AudData?.ACTData?.ACTThreshold;
            if (!ACTThreshold.HasValue)
            {
                var actTest = session?.FindTest<AcousticContrastThresholdTest>();
                if (session != null && session.IsSessionFromNoah && actTest != null)
                {
                    // Double.Equals treats NaN as equal to NaN, unlike ==, so this detects a
                    // threshold stored as not measurable.
                    if (actTest.ACTThreshold.Equals(double.NaN))
                    {
                        ACTTestData = Properties.Resources.UnableToDeterminePhrase;
                    }
                    else
                    {
                        // For example, 23.456 becomes "23.46 dB nCL" and 20 becomes "20 dB nCL".
                        // The invariant culture keeps a dot as the decimal separator whatever the
                        // UI locale.
                        ACTTestData = actTest.ACTThreshold.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + ACTThresholdUnit;
                    }
                }
                else
                {
                    // With no result, the label shows two spaces and the unit, so the unit stays
                    // visible.
                    ACTTestData = ("" + "  " + ACTThresholdUnit);
                }
            }
            else
            {
                // object.Equals boxes the nullable value and compares it with Double.Equals, so a
                // NaN threshold selects the unable-to-determine phrase.
                ACTTestData = object.Equals(ACTThreshold, double.NaN)
                    ? Properties.Resources.UnableToDeterminePhrase
                    : (session.SpiritIIAudData.DeviceAudSession.AudData.ACTData.ACTThreshold.ToString("0.##",
                          System.Globalization.CultureInfo.InvariantCulture) + " " +
                      ACTThresholdUnit);
            }
        }

        /// <summary>
        /// Unsubscribing matters because the holder may be the data provider's shared one, which
        /// would otherwise keep calling back into this view model.
        /// </summary>
        public override void Dispose()
        {
            sessionHolder.PropertyChanged -= SessionHolderOnPropertyChanged;
            sessionHolder.Remove(x => x.Tests, OnSessionTestsChanged);
            propertyFactory.Dispose();
            base.Dispose();
        }
    }
}
