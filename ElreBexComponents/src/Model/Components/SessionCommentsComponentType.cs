/*
 * Registers the session comments component type for composition and supplies its visual, building
 * the factory on the first call and reusing it on later calls.
 */
#region

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.ElreBex.Views;
using System.ComponentModel.Composition;
using System.Windows;

#endregion

namespace ValbeLia.ElreBex.Model.Components
{
  [Export(typeof(IReportComponentType))]
  public class SessionCommentsComponentType : ComponentType<SessionCommentsComponentType>
  {
    public override FrameworkElement CreateReportComponentVisual(IDataProvider dataProvider)
    {
      if (visualFactory == null)
      {
          visualFactory = provider =>
          {
            var vm = new SessionCommentsViewModel(provider, true,
                                                   new Size(DefaultWidth, DefaultHeight));
            var view = new GeneralComponentView() { Content = vm };
            // Measure, Arrange and UpdateLayout force a WPF layout pass at the default size, so
            // the returned view already has its layout computed when the caller receives it.
            view.Measure(new Size(DefaultWidth, DefaultHeight));
            view.Arrange(new Rect(new Size(DefaultWidth, DefaultHeight)));
            view.UpdateLayout();
            return view;
          };
        }
      return visualFactory(dataProvider);
    }
  }
}
