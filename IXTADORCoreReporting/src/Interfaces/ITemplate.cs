/*
 * Describes an editable report template. It is a named, typed entity with header and footer
 * containers, observable pages, thumbnail bytes and configuration. It can be serialized, tracked
 * for changes and disposed, and it supports adding pages, saving changes, clearing its name,
 * refreshing its thumbnail from folder paths and setting its entity id.
 */
namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using System;
	using System.Collections.ObjectModel;
	using ValbeLia.IxtadorCore.Framework;
	using ValbeLia.IxtadorCoreReporting.Domain;
	using ValbeLia.IxtadorCoreReporting.Model;

	public interface ITemplate : IEntity, ICustomSerializable, IChanged, IDisposable
	{
		string Name { get; set; }

		TemplateType Type { get; set; }

		TemplateContainer Header { get; set; }

		TemplateContainer Footer { get; set; }

		ObservableCollection<Page> Pages { get; set; }

		byte[] Thumbnail { get; set; }

		TemplateConfiguration Configuration { get; set; }

		void SaveChanges();

		void ClearName();

		void UpdateThumbnail(string userFolder, string lockedFolder, string templateSourcePath);

		Page AddPage();

		void SetTemplateEntityId(Guid id);
	}
}
