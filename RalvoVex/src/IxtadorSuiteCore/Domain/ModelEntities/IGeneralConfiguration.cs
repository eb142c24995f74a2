/*
 * Declares the general settings contract. IGeneralConfigurationProperties holds the plain values
 * and collections, and IGeneralConfiguration adds change notification, serialization, disposal,
 * Save and maintenance operations. Each of the four entity kinds (Examiner, Reliability, Location
 * and Physician) gets the same five operations: Copy, Add, Update, Delete and a CheckForNew test
 * by name. ManageMode lists the three states View, New and Edit.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    /// <summary>
    /// Inherits the property set, so any implementer exposes every setting in
    /// IGeneralConfigurationProperties alongside the operations below.
    /// </summary>
    public interface IGeneralConfiguration : IGeneralConfigurationProperties, INotifyPropertyChanged, ISerializable, IDisposable
    {
        void Save();

        void CopyExaminer(Examiner examiner);
        void AddExaminer(Examiner examiner);
        void UpdateExaminer(Examiner examiner);
        void DeleteExaminer(Examiner examiner);
        /// <summary>
        /// Takes only a name string rather than an Examiner, so it can be called with a typed name
        /// alone; the three other CheckForNew methods follow the same shape.
        /// </summary>
        bool CheckForNewExaminer(string name);

        void CopyReliability(Reliability reliability);
        void AddReliability(Reliability reliability);
        void UpdateReliability(Reliability reliability);
        void DeleteReliability(Reliability reliability);
        bool CheckForNewReliability(string name);

        void CopyLocation(Location location);
        void AddLocation(Location location);
        void UpdateLocation(Location location);
        void DeleteLocation(Location location);
        bool CheckForNewLocation(string name);

        void CopyPhysician(Physician physician);
        void AddPhysician(Physician physician);
        void UpdatePhysician(Physician physician);
        void DeletePhysician(Physician physician);
        bool CheckForNewPhysician(string name);
    }

    public enum ManageMode
    {
        View,
        New,
        Edit
    }

    public interface IGeneralConfigurationProperties
    {
        bool AskBeforeRefresh { get; set; }

        Ear PrimaryEar { get; set; }

        System.Globalization.CultureInfo SelectedCulture { get; set; }

        AudiometryConnectionChoices AudiometryConnection { get; set; }
        bool FlexConnectionSelected { get; set; }

        TympanometryConnectionChoices TympanometryConnection { get; set; }
        bool AllegroConnectionSelected { get; set; }

        bool VideoOtoscopeConnectionSelected { get; set; }

        OAEConnectionChoices OAEConnection { get; set; }

        /// <summary>
        /// The four lists are settable ObservableCollection instances, so assigning a new list
        /// raises no collection event on the old one.
        /// </summary>
        ObservableCollection<Examiner> Examiners { get; set; }

        ObservableCollection<Reliability> Reliabilities { get; set; }

        ObservableCollection<Location> Locations { get; set; }

        ObservableCollection<Physician> Physicians { get; set; }

        System.Collections.Generic.IEnumerable<FieldLabel> FieldLabels { get; }

        System.Collections.Generic.IEnumerable<UserDefinedFieldLabel> UserDefinedFields { get; }
    }
}
