namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.Audiometry.ScreeningViews
{
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;

    /// <summary>
    /// View model of the screening results table, in its smallest form (the screens are part two of
    /// 031).
    /// </summary>
    public class ScreeningDataViewModel : ViewModel
    {
        public ScreeningDataViewModel(IDataProvider dataProvider, IMainOffice mainOffice)
        {
            DataProvider = dataProvider;
            MainOffice = mainOffice;
        }

        public IDataProvider DataProvider { get; }

        public IMainOffice MainOffice { get; }
    }
}
