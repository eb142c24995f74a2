/*
 * Registers the session date and time component type for composition through its Export attribute
 * and keeps a static factory that hosts a view model in a GeneralComponentView; the view model is
 * built with no component settings, a fresh configuration and the given provider.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;

#endregion

namespace ValbeLia.ElreBex.Model.Components
{
  [Export(typeof(IReportComponentType))]
  public class SessionDateTimeComponentType : ComponentType<SessionDateTimeComponentType>
  {
    private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory = provider =>
    {
      var vm = new SessionDateTimeComponentViewModel(null, new SessionDateTimeConfiguration(), provider);
      return new GeneralComponentView() { Content = vm };
    };
  }
}
