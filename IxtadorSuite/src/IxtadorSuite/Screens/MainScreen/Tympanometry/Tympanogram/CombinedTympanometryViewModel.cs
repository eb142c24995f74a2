namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram
{
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Diagnostic;
    using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// View model of the tympanogram with both ears on one graph.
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

        /// <summary>
        /// False when the session's two ears of the selected test's kind and probe tone were taken with
        /// settings that the combined graph does not draw together (the combined views' own rule).
        /// </summary>
        public bool IsTympDataCanBeDispalyedInCombinedView()
        {
            var session = MainOffice.Instance.Session;
            switch (MainOffice.Instance.CurrentSelectedTest)
            {
                case DiagnosticTympanometry test:
                    return !DiagnosticTympanometryCombinedViewModel.ShouldNotCombineData(
                        session.FindTest<DiagnosticTympanometry>(t => Equals(t.Ear, Ear.Right) && Equals(t.ProbeTone, test.ProbeTone)),
                        session.FindTest<DiagnosticTympanometry>(t => Equals(t.Ear, Ear.Left) && Equals(t.ProbeTone, test.ProbeTone)));
                case ScreeningTympanometry test:
                    return !ScreeningTympanometryCombinedViewModel.ShouldNotCombineData(
                        session.FindTest<ScreeningTympanometry>(t => Equals(t.Ear, Ear.Right) && Equals(t.ProbeTone, test.ProbeTone)),
                        session.FindTest<ScreeningTympanometry>(t => Equals(t.Ear, Ear.Left) && Equals(t.ProbeTone, test.ProbeTone)));
                default:
                    return true;
            }
        }
    }
}
