namespace ValbeLia.IxtadorSuite.Views
{
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// Base view model of the patient demographics fields, in its smallest form (the screens are
    /// part two of 031): the patient whose demographics are shown and how they are shown.
    /// </summary>
    public class DemographicsViewModel : ViewModel
    {
        public virtual Patient Patient { get; set; }

        public string FirstName => Patient?.FirstName;

        public string LastName => Patient?.LastName;

        public bool IsEditable { get; set; }

        public bool IsSummaryView { get; set; }

        public bool IsInComparedAudiogramMode { get; set; }
    }
}
