/*
 * Defines the wide-band tympanometry graph component type, exported through MEF as an
 * IReportComponentType, whose static constructor builds a view factory.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
  [Export(typeof(IReportComponentType))]
  public class WideBandTympanometryGraphComponentType : ComponentType<WideBandTympanometryGraphComponentType>
  {
    #region Constant Strings

    private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory;
    #endregion

    #region Static Ctors and Such

    static WideBandTympanometryGraphComponentType()
    {
      componentVisualFactory = dataProvider =>
                               {
                                 // Each call builds a new TympanometryGraphConfiguration, passing
                                 // true to its constructor.
                                 var configuration = new TympanometryGraphConfiguration(true);

                                 // This view model constructor takes only the configuration and
                                 // data provider, with no design-mode or size argument.
                                 var viewModel = new TympanometryGraphComponentViewModel(configuration, dataProvider);
                                 return new TympanometryComponentView {Content = viewModel};
                               };
    }

    #endregion
  }
}
