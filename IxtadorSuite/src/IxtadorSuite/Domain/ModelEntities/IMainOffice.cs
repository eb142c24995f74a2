/*
 * Observable, mostly read-only view of the working session: audiometer, session, patient, session
 * info, test family, selected test and primary ear. Through this interface only the two dual-graph
 * view flags and IsPrimaryEarFirst can be set, and IsCounselMode stays read-only.
 */
using System.ComponentModel;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    public interface IMainOffice : INotifyPropertyChanged
    {
        IAudiometer Audiometer { get; }

        SuiteSession Session { get; }

        Ear PrimaryEar { get; }

        TestFamily CurrentTestFamily { get; }
    
        Patient Patient { get; }

        ClinicalSessionInfo CurrentClinicalSessionInfo { get; }

        GeneralSessionInfo CurrentGeneralSessionInfo { get; }

        Test CurrentSelectedTest { get; }

        bool IsAudiogramDualGraphView { get; set; }
        bool IsTympanogramDualGraphView { get; set; }
        bool IsCounselMode { get; }

        bool IsPrimaryEarFirst { get; set; }        
    }
}
