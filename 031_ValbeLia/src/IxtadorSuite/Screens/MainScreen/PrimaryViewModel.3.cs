using System.Windows;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxvaTec.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.ReportingConversionUtils;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Oae;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuite.Views;
using ValbeLia.IxtadorSuite.Views.Toolbars;
using ValbeLia.IxtadorSuiteCore;
using ValbeLia.IxtadorSuiteCore.Framework.Menu;
using ValbeLia.IxtadorSuiteCore.Framework.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.OaeScreenerConnection;
using ValbeLia.IxtadorSuiteCore.Reporting;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Defaults;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.IXTADORTymp40;
using Ixtador.Oae.Eac;
using Telerik.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class PrimaryViewModel : ViewModel
    {
        /// <summary>
        /// Kinds of tympanometry the main screen distinguishes. Only the names are shown here, so
        /// adding or reordering members changes any code that relies on their order.
        /// </summary>
        private enum Tympanometries { Diagnostic, Screening, WideBand }

    }
}
