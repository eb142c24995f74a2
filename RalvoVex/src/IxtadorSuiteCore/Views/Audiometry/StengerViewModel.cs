/*
 * Shows and edits a Stenger result for one test type through a mapped property bound to a private
 * holder of a StengerTest. UpdateData refills that holder from the session. In sessions containing
 * EvnoVik, it reads the device's speech or pure-tone data and builds a read-only StengerTest.
 * Otherwise it copies the Speech test's value or uses the session's own StengerTest. After each
 * refill, IsEditable is recomputed. For speech in non-EvnoVik sessions, edits to the holder are
 * written back to the Speech test. Dispose releases subscriptions or holders depending on whether
 * the session holder is shared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    public class StengerViewModel : ViewModel
    {
        private bool isEditable;
        private readonly MappedViewModelPrincipalProperty<StengerTest, string, Stenger> stengerProperty;
        private readonly PrincipalHolder<StengerTest> stengerHolder;
        private readonly PrincipalHolder<Session> sessionHolder;
        private readonly IDataProvider dataProvider;
        private readonly bool designMode;
        private readonly TestType testType;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public StengerViewModel(IDataProvider dataProvider, TestType testType, bool designMode)
        {
            this.testType = testType;
            this.designMode = designMode;
            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));
            // The speech view gets 15 point choices; every other test type gets 13.
            StengerChoicesFontSize = object.Equals(testType, TestType.Speech) ? 15 : 13;
            
            stengerHolder = new PrincipalHolder<StengerTest>();
            // Binds the Stenger property to whatever StengerTest the holder currently has. The
            // mapper translates between the display strings in StengerValueChoices and Stenger
            // values, with the off phrase standing for null.
            new ViewModelPropertyFactory<StengerViewModel, StengerTest>(stengerHolder, OnPropertyChangedEvent)
                .CreateProperty(p => p.Stenger, Properties.Resources.StengerPhrase, Properties.Resources.StengerToolTip, out stengerProperty, new Mapper<string, Stenger>(StengerValueChoices));

            // Shares the data provider's live holder when it has no fixed Session; otherwise
            // creates a holder that this instance owns and disposes.
            sessionHolder = dataProvider.Session == null
                ? dataProvider.SessionHolder
                : new PrincipalHolder<Session>(dataProvider.Session);

            sessionHolder.Add(x => x.Tests, OnSessionTestsChangeEvent);
            sessionHolder.Add(x => x.IsEditable, OnSessionIsEditableChangedEvent);
            // Watches edits to the held test's Stenger so that OnStengerChangedEvent can copy them
            // to the Speech test.
            stengerHolder.Add(x => x.Stenger, OnStengerChangedEvent);

            UpdateData();
        }

        public bool IsEditable
        {
            get { return isEditable; }
            set { SetProperty(ref isEditable, value, () => IsEditable); }
        }

        public MappedViewModelPrincipalProperty<StengerTest, string, Stenger> Stenger
        {
            get { return stengerProperty; }
        }

        public int StengerChoicesFontSize { get; }

        /// <summary>
        /// The order here is the order of the choices: Negative, Positive, then off, which maps to
        /// null.
        /// </summary>
        private static readonly List<Tuple<string, Stenger>> StengerValueChoices = new List<Tuple<string, Stenger>>
        {
            new Tuple<string, Stenger>(ValbeLia.GaldaLin.Domain.Model.Stenger.Negative.ToString(), ValbeLia.GaldaLin.Domain.Model.Stenger.Negative),
            new Tuple<string, Stenger>(ValbeLia.GaldaLin.Domain.Model.Stenger.Positive.ToString(), ValbeLia.GaldaLin.Domain.Model.Stenger.Positive),
            new Tuple<string, Stenger>(Properties.Resources.StengerOffValuePhrase, null)
        };

        /// <summary>
        /// Public way to rebuild the shown value from the current session without waiting for a
        /// change event.
        /// </summary>
        public void Refresh()
        {
            UpdateData();
        }

        private void OnSessionTestsChangeEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateData();
        }

        private void UpdateData()
        {
            var session = sessionHolder.Principal;
            // A null session counts as having no Evnovik and takes the suite path.
            var sessionContainsEvnoVik = session?.SessionContainsEvnoVik ?? false;
            if (sessionContainsEvnoVik)
            {
                UpdateDataBasedOnShelbySession();
            }
            else
            {
                UpdateDataBasedOnSuiteSession();
            }
            DetermineIsEditable();
        }

        private void UpdateDataBasedOnShelbySession()
        {
            var audSession = sessionHolder.Principal?.SpiritIIAudData?.DeviceAudSession;
            var isSpeech = object.Equals(testType, TestType.Speech);
            // For a test type that is neither speech nor pure tone, neither branch runs and the
            // current principal is left as it was.
            var isPT = object.Equals(testType, TestType.PureToneLowFrequency) || object.Equals(testType, TestType.PureToneHighFrequency);
            if (isSpeech)
            {
                var speech = sessionHolder.Principal?.FindTest<Speech>();
                if (speech == null)
                {
                    stengerHolder.Principal = null;
                    return;
                }
                
                if (audSession?.AudData?.SpeechData != null && audSession.AudData.SpeechData.StengerSpecified)
                {
                    // Tagging device results as AudioStarPro2 keeps them read-only, since only
                    // Norrinix and Beldevia results pass the editability check.
                    stengerHolder.Principal = new StengerTest
                                              {
                                                  Stenger = audSession.AudData.SpeechData.Stenger.ToStenger(),
                                                  OriginatingAudiometer = AudiometerType.AudioStarPro2
                                              };
                }
                else
                {
                    stengerHolder.Principal = null;
                }
            }
            else if (isPT)
            {
                //We only show stenger on the SA
                if (sessionHolder.Principal?.FindTest<SoundAudiometry>() == null)
                {
                    stengerHolder.Principal = null;
                    return;
                }
                
                if (audSession?.AudData?.PureToneData != null && audSession.AudData.PureToneData.StengerSpecified)
                {
                    stengerHolder.Principal = new StengerTest
                                              {
                                                  Stenger = audSession.AudData.PureToneData.Stenger.ToStenger(),
                                                  OriginatingAudiometer = AudiometerType.AudioStarPro2
                                              };
                }
                else
                {
                    stengerHolder.Principal = null;
                }
            }
        }

        private void UpdateDataBasedOnSuiteSession()
        {
            var session = sessionHolder.Principal;
            var speech = session?.FindTest<Speech>();
            if (object.Equals(testType, TestType.Speech))
            {
                if (speech != null)
                {
                    // A fresh copy on every update means the holder never holds the Speech object
                    // itself. Changes reach it only through OnStengerChangedEvent.
                    stengerHolder.Principal = new StengerTest {Stenger = speech.Stenger, OriginatingAudiometer = speech.OriginatingAudiometer};   
                }
                else
                {
                    stengerHolder.Principal = null;
                }
            }
            else
            {
                // Holds the session's own StengerTest object rather than a copy, or null when the
                // session has none.
                stengerHolder.Principal = session?.FindTest<StengerTest>();
            }
        }

        private void OnSessionIsEditableChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            DetermineIsEditable();
        }

        private void OnStengerChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            var session = sessionHolder?.Principal;
            var stengerTest = stengerHolder.Principal;
            // Write-back applies only to speech views of non-EvnoVik sessions, since only there
            // does the holder contain a copy of Speech.Stenger.
            if (stengerTest == null || session == null || session.SessionContainsEvnoVik || !object.Equals(testType, TestType.Speech))
                return;
            var speech = session.FindTest<Speech>();
            // Writing only when the value differs avoids setting Speech.Stenger to the value it
            // already has, which is the case right after a reload copied it.
            if (speech != null && !object.Equals(speech.Stenger, stengerTest.Stenger))
                speech.Stenger = stengerTest.Stenger;
        }
        
        /// <summary>
        /// Runs after every UpdateData and whenever the session's IsEditable changes, so
        /// editability follows both the session and which test is held.
        /// </summary>
        private void DetermineIsEditable()
        {
            if (designMode)
                IsEditable = false;
            var session = sessionHolder.Principal;
            // Editable only outside design mode, while enabled, in an editable session, and for a
            // test that came from a Norrinix or Beldevia.
            IsEditable = (!designMode && IsEnabled) && session != null && session.IsEditable && DeviceDoesNotSupportStengerResult();
        }

        /// <summary>
        /// Returns false when no test is held, so there is nothing to edit. Tests from any
        /// audiometer other than the two listed, including the AudioStarPro2 tag, also give false.
        /// </summary>
        private bool DeviceDoesNotSupportStengerResult()
        {
            if (stengerHolder.Principal == null)
                return false;
            return (object.Equals(stengerHolder.Principal.OriginatingAudiometer, AudiometerType.Norrinix) || object.Equals(stengerHolder.Principal.OriginatingAudiometer, AudiometerType.Beldevia));
        }

        /// <summary>
        /// True when the last update found a Stenger result for this test type.
        /// </summary>
        public bool HasData()
        {
            return stengerHolder.Principal != null;
        }

        public override void Dispose()
        {
            base.Dispose();
            // The shared holder belongs to the data provider, so only this instance's
            // subscriptions are removed. A holder this instance created is disposed instead.
            if (ReferenceEquals(sessionHolder, dataProvider.SessionHolder))
            {
                sessionHolder.Remove(x => x.Tests, OnSessionTestsChangeEvent);
                sessionHolder.Remove(x => x.IsEditable, OnSessionIsEditableChangedEvent);
            }
            else
            {
                sessionHolder.Dispose();
            }
            // The mapped property is detached from this view model's change event before it is
            // disposed, and the stenger holder, always created here, is disposed last.
            stengerProperty.PropertyChanged -= OnPropertyChangedEvent;
            stengerProperty.Dispose();
            stengerHolder.Dispose();
        }
    }
}
