/*
 * Declares a disposable, change-notifying strategy for placing template components on a page. It
 * reports lock and resize state and adds components by type at a point or ready-made.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ValbeLia.IxtadorCoreReporting.Model;


namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	public interface IPageLayoutStrategy : INotifyPropertyChanged, IDisposable
	{
		bool IsLocked { get; }

		bool CanComponentsResize { get; }

		/// <summary>
		/// The return type is a strategy, so a dynamic layout change can hand back the one to use
		/// next.
		/// </summary>
		IPageLayoutStrategy OnTemplateComponentDynamicLayoutChanged(TemplateComponent templateComponent);

		void AddComponent(IReportComponentType componentType, ITemplateConfiguration templateConfiguration, Point componentLocation);

		void AddComponent(TemplateComponent templateComponent);

		bool CanComponentUseDynamicLayout();

		bool CanComponentUseOverflowLayout(TemplateComponent component);
	}
}
