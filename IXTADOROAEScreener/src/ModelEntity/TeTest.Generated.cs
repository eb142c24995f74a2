namespace ValbeLia.IxtadorOAEScreener.ModelEntity
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorOAEScreener.Model;

    /// <summary>
    /// Property set-up of the TE test, in the form of OAEScreenerTest.Generated.cs.
    /// </summary>
    public partial class TeTest
    {
        /// <summary>
        /// The TE target pressure and peak start from the chooser: the source test, the deserializer
        /// or the default.
        /// </summary>
        private void CtorHelper(IValueChooser<ITeTest> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<TeTest>();

            this.propertyFactory.CreateProperty(TeTest.TargetPPropertyName, out this.targetPProperty, initialValueChooser.Choose(x => x.TargetP));
            this.propertyFactory.CreateProperty(TeTest.TePeakPropertyName, out this.tePeakProperty, initialValueChooser.Choose(x => x.TePeak));
        }
    }
}
