/*
 * Registers the text component type for composition through its Export attribute and keeps a
 * static factory that wraps a TextViewModel, built with a null configuration and the given
 * provider, in a GeneralComponentView.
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
  public class TextComponentType : ComponentType<TextComponentType>
  {
    private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory = provider =>
    {
     var vm = new TextViewModel(null, provider);
      return new GeneralComponentView() { Content = vm };
    };
  }
}
