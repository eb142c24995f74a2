namespace ValbeLia.IxtadorOAEScreener.ModelEntity
{
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorOAEScreener.Model;

    /// <summary>
    /// Property set-up of the DP test, in the form of OAEScreenerTest.Generated.cs.
    /// </summary>
    public partial class DpTest
    {
        /// <summary>
        /// The DP target properties start from the chooser: the source test, the deserializer or the
        /// default.
        /// </summary>
        private void CtorHelper(IValueChooser<IDpTest> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<DpTest>();

            this.propertyFactory.CreateProperty(DpTest.TargetP1PropertyName, out this.targetP1Property, initialValueChooser.Choose(x => x.TargetP1));
            this.propertyFactory.CreateProperty(DpTest.TargetP2PropertyName, out this.targetP2Property, initialValueChooser.Choose(x => x.TargetP2));
        }
    }
}
