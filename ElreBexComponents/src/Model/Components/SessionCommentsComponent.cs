/*
 * Defines a session comments report component that keeps no configuration beyond the base settings
 * and lays itself out through CommentsComponent. The first Layout overload stores a size and two
 * flags, and the second overload uses them when a layout result is requested. Every view model and
 * configuration view model it creates is kept in a list, so Dispose can release them together.
 */
#region

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Views;
using System.Collections.Generic;
using System.Windows;

#endregion

namespace ValbeLia.ElreBex.Model.Components
{
  public class SessionCommentsComponent : Component, IDynamicLayout, IDynamicLayoutProvider
  {
    public const string Moniker = "SessionCommentsComponent";
    public const string VersionValue = "1.0";
    /// <summary>
    /// Starts as 0 by 0 and is set either by the first Layout overload or from the size passed when
    /// a view model is created.
    /// </summary>
    Size initialSize;
    private bool displayHeader;
    private bool useOverflowLayout;
    private readonly List<SessionCommentsViewModel> componentViewModelList = new List<SessionCommentsViewModel>();
    private readonly List<DefaultConfigurationViewModel> configurationViewModelList = new List<DefaultConfigurationViewModel>();

    public SessionCommentsComponent()
      : base(ComponentType<SessionCommentsComponentType>.Instance)
    {
    }

    public SessionCommentsComponent(IReportComponent other) : this(other as SessionCommentsComponent)
    {
    }

    public SessionCommentsComponent(SessionCommentsComponent other) : this(new Initializer() { }.ToValueChooser())
    {
    }

    public SessionCommentsComponent(IObjectSource objectSource) : this(objectSource.ToValueChooser<ISessionCommentsComponent>())
    {
    }

    private SessionCommentsComponent(
      IValueChooser<ISessionCommentsComponent> initialValueChooser)
      : base(ComponentType<SessionCommentsComponentType>.Instance)
    {
    }

    public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
    {
      // Takes the offered size only while no positive size is known. For example, with initialSize
      // at 0 by 0 and size at 200 by 100, initialSize becomes 200 by 100, and a later call with
      // 300 by 50 leaves it unchanged.
      if ((initialSize.Width <= 0 || initialSize.Height <= 0)&&(size != null))
      {
        initialSize = (Size)size;
      }
      var vm = new SessionCommentsViewModel(dataProvider, designMode, initialSize);
      // Recorded so that Dispose can release it.
      componentViewModelList.Add(vm);
      return vm;
    }

    public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
    {
      var vm = new DefaultConfigurationViewModel(componentType);
      configurationViewModelList.Add(vm);
      return vm;
    }

    public override void Serialize(ISerializer serializer)
    {
      serializer.Name = Moniker;
      serializer.WriteVersion(VersionValue);
      base.Serialize(serializer);
    }

    public void Layout(Size size, bool displayHeaderChecked, bool userOverflowLayoutChecked)
    {
      initialSize = size;
      displayHeader = displayHeaderChecked;
      useOverflowLayout = userOverflowLayoutChecked;
    }

    public LayoutResult Layout(LayoutResult lastResult, Size maximumSize, IDataProvider dataProvider)
    {
      // Uses the size and flags stored earlier along with the header font size from the base
      // settings. Until the first overload runs, both flags stay false and the size is whatever
      // view model creation recorded, which may be 0 by 0.
      return CommentsComponent.Layout(lastResult, initialSize, maximumSize, dataProvider,
                                       componentConfiguration.HeaderTextSettings.FontSize, false, displayHeader, useOverflowLayout);
    }

    public override void Dispose()
    {
      // Null-conditional calls skip null entries, and clearing the lists afterwards means a second
      // Dispose releases nothing again.
      componentViewModelList.ForEach(vm => vm?.Dispose());
      componentViewModelList.Clear();
      configurationViewModelList.ForEach(vm => vm?.Dispose());
      configurationViewModelList.Clear();
    }

    private class Initializer : ISessionCommentsComponent
    {
    }
  }

}
