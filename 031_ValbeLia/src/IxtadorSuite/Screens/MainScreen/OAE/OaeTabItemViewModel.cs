namespace ValbeLia.IxtadorSuite.Screens.MainScreen.OAE
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorOAEScreener.ModelEntity;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Views.OAE;

    /// <summary>
    /// View model of an OAE tab (DP or TE), in its smallest form (the screens are part two of 031):
    /// the test it shows.
    /// </summary>
    public class OaeTabItemViewModel<T> : ViewModel where T : OaeTestViewModel
    {
        public OaeTabItemViewModel(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public OAEScreenerTest SelectedTest { get; private set; }

        public void SetSelectedTest(OAEScreenerTest test, bool refresh)
        {
            SelectedTest = test;
        }
    }

    /// <summary>
    /// View model of a DP test row, in its smallest form (the screens are part two of 031).
    /// </summary>
    public class DpTestViewModel : OaeTestViewModel
    {
    }

    /// <summary>
    /// View model of a TE test row, in its smallest form (the screens are part two of 031).
    /// </summary>
    public class TeTestViewModel : OaeTestViewModel
    {
    }
}
