/*
 * Defines the reflex ARLT graph component type, exported through MEF, with a fixed default graph
 * size and a factory that wraps a default view model in a view.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
  [Export(typeof(IReportComponentType))]
  public class ReflexArltGraphComponentType : ComponentType<ReflexArltGraphComponentType>
  {
    private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory;
    public static readonly int Height;
    /// <summary>
    /// ReflexArltGraphComponent falls back to Width by Height when no size is given.
    /// </summary>
    public static readonly int Width;

    static ReflexArltGraphComponentType()
    {
      // With these values a default graph is 412 wide by 260 high.
      Height = 260;
      Width = 412;
      ComponentVisualFactory = dataProvider =>
                                 {
                                   // Reads dataProvider.IsDesignTime, so the provider must be
                                   // non-null.
                                   var viewModel = new ReflexArltGraphComponentViewModel(new ReflexArltGraphConfiguration(), dataProvider, new Size(Width, Height),
                                                                                      dataProvider.IsDesignTime);
                                   return new TympanometryComponentView {Content = viewModel};
                                 };
    }
  }
}
