namespace Ixtador.Wpf.Model
{
    /// <summary>
    /// A name and the assembly that holds it, an item of NameAssemblyPairList.
    /// </summary>
    public class NameAssemblyPair
    {
        public string Name { get; set; }

        public string Assembly { get; set; }
    }
}
