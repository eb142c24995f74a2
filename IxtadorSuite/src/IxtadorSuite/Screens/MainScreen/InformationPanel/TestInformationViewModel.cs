/*
 * Exposes the session's examiner, location, reliability and physician, which are stored on the
 * shared MainOffice instance, along with the lists of names from the shared configuration's
 * general settings. Reads and writes pass straight through to MainOffice, so this view model keeps
 * no copy of its own and only relays change notifications. When MainOffice reports one of the four
 * fields, that name is raised again here. When the general configuration is replaced, all four
 * lists are raised so that bound pickers read them again.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

    /// <summary>
    /// View model of the information panel's test information: the examiner, location, reliability
    /// and physician of the open session, chosen from the configured lists or typed in.
    /// </summary>
    public class TestInformationViewModel : ViewModel
    {
        public TestInformationViewModel()
        {
            MainOffice.Instance.PropertyChanged += OnMainOfficePropertyChanged;
            // Only a change to the whole general configuration is relayed. The lists are queried
            // again on every read, so raising their names is enough to refresh them.
            Configuration.Instance.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == Configuration.GeneralConfigurationPropertyName)
                {
                    foreach (var name in new[] { nameof(Examiners), nameof(Locations), nameof(Reliabilities), nameof(Physicians) })
                    {
                        RaisePropertyChangedEvent(name);
                    }
                }
            };
        }

        public bool IsComparedAudiogramMode { get; set; }

        public bool IsEditable { get; set; } = true;

        /// <summary>
        /// Each list is a lazy projection that runs again on each enumeration, so it always
        /// reflects the current general configuration.
        /// </summary>
        public IEnumerable<string> Examiners => Configuration.Instance.GeneralConfiguration.Examiners.Select(e => e.Name);

        public IEnumerable<string> Locations => Configuration.Instance.GeneralConfiguration.Locations.Select(l => l.Name);

        public IEnumerable<string> Reliabilities => Configuration.Instance.GeneralConfiguration.Reliabilities.Select(r => r.Name);

        public IEnumerable<string> Physicians => Configuration.Instance.GeneralConfiguration.Physicians.Select(p => p.Name);

        /// <summary>
        /// Both getter and setter go straight to MainOffice. A value typed in that is not in
        /// Examiners is stored as it is.
        /// </summary>
        public string ExaminerName
        {
            get => MainOffice.Instance.ExaminerName;
            set => MainOffice.Instance.ExaminerName = value;
        }

        public string LocationName
        {
            get => MainOffice.Instance.LocationName;
            set => MainOffice.Instance.LocationName = value;
        }

        public string Reliability
        {
            get => MainOffice.Instance.Reliability;
            set => MainOffice.Instance.Reliability = value;
        }

        public string PhysicianName
        {
            get => MainOffice.Instance.PhysicianName;
            set => MainOffice.Instance.PhysicianName = value;
        }

        private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name relayed is MainOffice's own, so it reaches bindings here only while it
            // equals this class's property name. All other MainOffice changes are ignored.
            if (e.PropertyName == MainOffice.ExaminerNamePropertyName || e.PropertyName == MainOffice.LocationNamePropertyName
                || e.PropertyName == MainOffice.ReliabilityPropertyName || e.PropertyName == MainOffice.PhysicianNamePropertyName)
            {
                RaisePropertyChangedEvent(e.PropertyName);
            }
        }
    }
}
