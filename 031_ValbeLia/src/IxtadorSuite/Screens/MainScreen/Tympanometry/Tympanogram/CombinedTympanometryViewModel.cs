namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// View model of the tympanogram with both ears on one graph, in its smallest form (the screens
    /// are part two of 031).
    /// </summary>
    public class CombinedTympanometryViewModel : ViewModel
    {
        /// <summary>
        /// True when the test shown comes from a TympStar Pro (first or second generation).
        /// </summary>
        public bool IsTympStarProData()
        {
            var device = (MainOffice.Instance.CurrentSelectedTest as Tympanometry)?.OriginatingDevice;
            return Equals(device, TympanometerTypes.TympStarPro) || Equals(device, TympanometerTypes.TympStarPro2);
        }

        public bool IsTympDataCanBeDispalyedInCombinedView()
        {
            return true;
        }
    }
}
