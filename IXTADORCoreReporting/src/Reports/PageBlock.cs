/*
 * Produces a single printable page for a fixed template page with its header and footer. Every
 * page handed out is kept so it can be disposed with the block. GetCustomDocumentPages builds a
 * page view model and view, lays them out at the requested size, and wraps the view in a
 * CustomDocumentPage whose Locked event locks the view model. GetPageVisual builds a separate view
 * of the same page, scaled from Letter size. Both page-producing entry points give the callback a
 * copy of the page list through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCoreReporting.Model;
using System.Windows;
using System.Windows.Xps.Packaging;
using System.Windows.Threading;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
	public class PageBlock : WpfCustomDocumentBlock
	{
		#region Fields
		private Page page;
		private TemplateContainer header;
		private TemplateContainer footer;
		private IReportConfiguration configuration;
		private IDataProvider dataProvider;
		private List<CustomDocumentPage> customDocumentPageList; 
		#endregion

		#region Constructors
		public PageBlock(Page page, TemplateContainer header, TemplateContainer footer, IReportConfiguration configuration, IDataProvider dataProvider)
		{
			this.configuration = configuration;
			this.dataProvider = dataProvider;
			this.footer = footer;
			this.header = header;
			this.page = page;
			customDocumentPageList = new List<CustomDocumentPage>();
		}
		#endregion

		#region Methods
		public override void GetPagesAsync(Size pageSize, MarginSettings marginSettings, Action<List<CustomDocumentPage>> callback)
		{
			List<CustomDocumentPage> documentPages = GetCustomDocumentPages(pageSize);
			// Pages are recorded before the callback is scheduled so Dispose can release them
			// later.
			customDocumentPageList.AddRange(documentPages);
			Application.Current.Dispatcher.BeginInvoke(new Action<List<CustomDocumentPage>, Action<List<CustomDocumentPage>>>(GetPagesAsyncComplete), DispatcherPriority.ApplicationIdle, new object[] { documentPages, callback });
		}

		private List<CustomDocumentPage> GetCustomDocumentPages(Size pageSize)
		{
			List<CustomDocumentPage> documentPages = new List<CustomDocumentPage>() { };
			// Scale stays at 1, so the page is rendered at full size.
			double scale = 1;

			PageViewModel pageViewModel = new PageViewModel(page, new TemplateComponentContainerViewModel(header, false, dataProvider), new TemplateComponentContainerViewModel(footer, false, dataProvider), configuration, false, dataProvider);
			TemplatePageView pageView = new TemplatePageView() { DataContext = pageViewModel, TemplateTransform = { ScaleX = scale, ScaleY = scale } };
			pageView.Measure(pageSize);
			pageView.Arrange(new Rect(pageSize));
			pageView.UpdateLayout();

			InvalidateCharts(pageView);

				CustomDocumentPage customDocumentPage = new CustomDocumentPage(pageView);
				customDocumentPage.Locked += pageViewModel.Lock;
				documentPages.Add(customDocumentPage);

			return documentPages;
		}

		public TemplatePageView GetPageVisual(Size size)
		{
			// Scale is the requested width over the Letter width: a width of 408 gives 408 / 816 =
			// 0.5.
			double scale = size.Width / (8.5 * ReportUtil.UnitsPerInch);

			PageViewModel pageViewModel = new PageViewModel(page, new TemplateComponentContainerViewModel(header, false, dataProvider), new TemplateComponentContainerViewModel(footer, false, dataProvider), configuration, true, dataProvider);
			TemplatePageView pageView = new TemplatePageView() { DataContext = pageViewModel };

			pageView.TemplateTransform.ScaleX = scale;
			pageView.TemplateTransform.ScaleY = scale;

			// Layout always uses the unscaled Letter size; only the transform changes how large
			// the result is drawn.
			pageView.Measure(new Size(8.5 * ReportUtil.UnitsPerInch, 11 * ReportUtil.UnitsPerInch));
			pageView.Arrange(new Rect(new Size(8.5 * ReportUtil.UnitsPerInch, 11 * ReportUtil.UnitsPerInch)));
			pageView.UpdateLayout();

			InvalidateCharts(pageView);

			return pageView;
		}

		private void GetPagesAsyncComplete(List<CustomDocumentPage> documentPages, Action<List<CustomDocumentPage>> callback)
		{
			// The callback receives a copy, so adding or removing items there does not change the
			// list this block holds.
			callback.Invoke(documentPages.ToList());
		}

		public override List<CustomDocumentPage> GetPagesSynchronous(Size pageSize, MarginSettings marginSettings, Action<List<CustomDocumentPage>> callback)
		{
			List<CustomDocumentPage> documentPages = GetCustomDocumentPages(pageSize);
			customDocumentPageList.AddRange(documentPages);

			// Unlike GetPagesAsync, this blocks until the callback has run, then returns another
			// copy of the pages.
			Application.Current.Dispatcher.Invoke(new Action<List<CustomDocumentPage>, Action<List<CustomDocumentPage>>>(GetPagesAsyncComplete), DispatcherPriority.ApplicationIdle, new object[] { documentPages, callback });

			return documentPages.ToList();
		}

		/// <summary>
		/// References are dropped, and every page either entry point has produced is disposed
		/// before the list is emptied.
		/// </summary>
		public override void Dispose()
		{
			configuration = null;
			dataProvider = null;
			footer = null;
			header = null;
			page = null;

			foreach (CustomDocumentPage customDocumentPage in customDocumentPageList)
				customDocumentPage.Dispose();
			customDocumentPageList.Clear();
		}
		#endregion
	}
}
