namespace ValbeLia.IxtadorSuite.Views
{
	using System.Threading;
	using Forms = System.Windows.Forms;
	using System.Windows;
	using System.Windows.Controls;
	using System.Globalization;

    /// <summary>
    ///   This is the user control view for the demographics information.
    /// </summary>
    public partial class DemographicsView
    {
        public DemographicsView()
        {
            this.InitializeComponent();
            // This resets the thread culture to a fresh CultureInfo built from the current
            // culture's name.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(CultureInfo.CurrentCulture.Name);
        }
    }
}
