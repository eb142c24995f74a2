namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.Source.Screens.OtoscopyScreen;

    /// <summary>
    /// View model of the otoscopy dialog's ear tabs, in its smallest form (the screens are part two
    /// of 031): the otoscopy details of each ear.
    /// </summary>
    public class OtoscopyTestTabsViewModel : ViewModel
    {
        private readonly List<OtoscopyDetail> rightEarDetails;
        private readonly List<OtoscopyDetail> leftEarDetails;

        public OtoscopyTestTabsViewModel(List<OtoscopyDetail> rightEarDetails, List<OtoscopyDetail> leftEarDetails)
        {
            this.rightEarDetails = rightEarDetails;
            this.leftEarDetails = leftEarDetails;
        }

        public event EventHandler<AssignedImageDeletedEventArgs> DeleteAssignedImage;

        public bool HasOtoscopyDetailWithoutAnImage =>
            rightEarDetails.Concat(leftEarDetails).Any(detail => string.IsNullOrEmpty(detail.Image));

        public IEnumerable<OtoscopyDetail> GetOtoscopyDetails(Ear ear)
        {
            return Equals(ear, Ear.Left) ? leftEarDetails : rightEarDetails;
        }
    }
}
