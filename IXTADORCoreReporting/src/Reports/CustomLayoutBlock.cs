/*
 * Builds printable pages for a dynamically laid-out report section. It asks a layout provider for
 * one chunk of content at a time and frames each chunk with rendered header and footer templates.
 * GetPages does the work. The async and synchronous entry points both pass its result to the
 * caller's callback through the application dispatcher at idle priority. The header and footer are
 * copies made in the constructor and are disposed with the block.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using NLog;

using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;

using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using System.Windows.Threading;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
	public class CustomLayoutBlock : WpfCustomDocumentBlock
	{
		#region Fields

		private readonly TemplateContainer header;
		private readonly TemplateContainer footer;
		private IDataProvider dataProvider;

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private IDynamicLayoutProvider layoutProvider;

		#endregion


		#region Constructors
		public CustomLayoutBlock(IDynamicLayoutProvider layoutProvider, TemplateContainer header, TemplateContainer footer, IDataProvider dataProvider)
		{
			this.layoutProvider = layoutProvider;
			this.dataProvider = dataProvider;
			this.footer = new TemplateContainer(footer);
			this.header = new TemplateContainer(header);
		} 
		#endregion

		#region Methods

		/// <summary>
		/// Pages are built on the calling thread; only the callback is deferred to the dispatcher.
		/// On any failure the error is logged and the callback still runs, with an empty list.
		/// </summary>
		public override void GetPagesAsync(Size pageSize, MarginSettings marginSettings, Action<List<CustomDocumentPage>> callback)
		{
			try
			{
				List<CustomDocumentPage> documentPageList = GetPages(pageSize, marginSettings);

				Application.Current.Dispatcher.BeginInvoke(new Action<List<CustomDocumentPage>, Action<List<CustomDocumentPage>>>(GetPagesAsyncComplete), DispatcherPriority.ApplicationIdle, new object[] { documentPageList, callback });
			}
			catch (Exception exception)
			{
				Logger.Error(exception);

				Application.Current.Dispatcher.BeginInvoke(new Action<List<CustomDocumentPage>, Action<List<CustomDocumentPage>>>(GetPagesAsyncComplete), DispatcherPriority.ApplicationIdle, new object[] { new List<CustomDocumentPage>(), callback });
			}
		}

		private List<CustomDocumentPage> GetPages(Size pageSize, MarginSettings marginSettings)
		{
			List<CustomDocumentPage> documentPageList = new List<CustomDocumentPage>();

			// Example: a Letter page of 816 by 1056 units with 1-inch margins on every side leaves
			// a container of 624 by 864.
			Size containerSize = new Size(pageSize.Width - marginSettings.LeftMargin * ReportUtil.UnitsPerInch - marginSettings.RightMargin * ReportUtil.UnitsPerInch, pageSize.Height - marginSettings.TopMargin * ReportUtil.UnitsPerInch - marginSettings.BottomMargin * ReportUtil.UnitsPerInch);

			// These renders have no page attached. They only measure the header and footer
			// heights, so the provider gets the space left between them.
			FrameworkElement headerVisual = RenderContainer(null, header, containerSize);
			FrameworkElement footerVisual = RenderContainer(null, footer, containerSize);

			// Example: a header 50 high and a footer 30 high leave 864 - 50 - 30 = 784 for the
			// content.
			Size areaSize = new Size(containerSize.Width, containerSize.Height - headerVisual.ActualHeight - footerVisual.ActualHeight);

			bool layoutCompleted = false;
			LayoutResult layoutResult = new LayoutResult();
			// Each call receives the previous result so the provider can resume where it stopped.
			// The loop ends when the result reports LayoutComplete or is null. A result marked
			// ContinueWithoutAddingPage adds no page, but its completion flag is still honoured.
			while (!layoutCompleted)
			{
				layoutResult = layoutProvider.Layout(layoutResult, areaSize, dataProvider);

				if (layoutResult == null)
					break;

				layoutCompleted = layoutResult.LayoutComplete;

				if (layoutResult.ContinueWithoutAddingPage)
					continue;

				DockPanel dockPanel = new DockPanel()
				{
					Margin = new Thickness(marginSettings.LeftMargin * ReportUtil.UnitsPerInch, marginSettings.TopMargin * ReportUtil.UnitsPerInch, marginSettings.RightMargin * ReportUtil.UnitsPerInch, marginSettings.BottomMargin * ReportUtil.UnitsPerInch),
					LastChildFill = true
				};

				// The bleed box is empty and the content box spans the whole page; the panel's
				// Margin supplies the page margins.
				CustomDocumentPage layoutPage = new CustomDocumentPage(dockPanel, pageSize, new Rect(), new Rect(pageSize));

				// Header and footer are rendered again for every page because a WPF visual can
				// have only one parent. Each new view model is subscribed to this page's Locked
				// event.
				headerVisual = RenderContainer(layoutPage, header, containerSize);
				footerVisual = RenderContainer(layoutPage, footer, containerSize);
				headerVisual.SetValue(DockPanel.DockProperty, Dock.Top);
				footerVisual.SetValue(DockPanel.DockProperty, Dock.Bottom);
				layoutResult.Layout.SetValue(DockPanel.DockProperty, Dock.Top);
				dockPanel.Children.Add(headerVisual);
				dockPanel.Children.Add(footerVisual);

				dockPanel.Children.Add(layoutResult.Layout);

				// The panel is measured and arranged against the full page size so the page is
				// laid out before anyone receives it.
				dockPanel.Measure(pageSize);
				dockPanel.Arrange(new Rect(pageSize));
				dockPanel.UpdateLayout();

				documentPageList.Add(layoutPage);
			}

			return documentPageList;
		}

		private void GetPagesAsyncComplete(List<CustomDocumentPage> documentPages, Action<List<CustomDocumentPage>> handler)
		{
			handler.Invoke(documentPages);
		}

		/// <summary>
		/// Waits for the callback to run on the dispatcher and also returns the pages. On failure
		/// it logs, returns null and never invokes the callback.
		/// </summary>
		public override List<CustomDocumentPage> GetPagesSynchronous(Size pageSize, MarginSettings marginSettings, Action<List<CustomDocumentPage>> callback)
		{
			try
			{
				List<CustomDocumentPage> documentPages = GetPages(pageSize, marginSettings);
				Application.Current.Dispatcher.Invoke(new Action<List<CustomDocumentPage>, Action<List<CustomDocumentPage>>>(GetPagesAsyncComplete), DispatcherPriority.ApplicationIdle, new object[] { documentPages, callback });

				return documentPages;
			}
			catch (Exception exception)
			{
				Logger.Error(exception);

				return null;
			}
		}

		/// <summary>
		/// Creates a fresh view model and view for the container and forces a layout pass at the
		/// view's desired size within the area, so ActualHeight is valid when the view returns.
		/// </summary>
		private FrameworkElement RenderContainer(CustomDocumentPage documentPage, TemplateContainer container, Size area)
		{
			TemplateComponentContainerViewModel viewModel = new TemplateComponentContainerViewModel(container, false, dataProvider);
			if (documentPage != null)
				documentPage.Locked += viewModel.Lock;
			TemplateContainerView view = new TemplateContainerView() { DataContext = viewModel };

			view.Measure(area);
			view.Arrange(new Rect(view.DesiredSize));
			view.UpdateLayout();
			return view;
		}



		/// <summary>
		/// Only the header and footer copies made in the constructor are disposed here; this block
		/// does not track the pages that GetPages produced.
		/// </summary>
		public override void Dispose()
		{
			layoutProvider = null;
			dataProvider = null;

			footer.Dispose();
			header.Dispose();
		} 
		#endregion
	}
}
