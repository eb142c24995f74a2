/*
 * Declares TemplateRemoveReason, with the cases Missing and Duplicate, and the template repository
 * contract. The repository lists template info by type or in full, saves info and template
 * content, deletes, loads and reloads templates, and reconciles template files with their info.
 */
using System.Collections.Generic;
using System;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Data
{
	public enum TemplateRemoveReason
	{
		Missing,
		Duplicate
	}
}
namespace ValbeLia.IxtadorCoreReporting.Data
{
	public interface ITemplateRepository
	{
		IEnumerable<TemplateInfo> GetTemplateInfoList(TemplateType type);

		IEnumerable<TemplateInfo> GetTemplateInfoList(bool forceDefault = true);
			
		bool Save(ITemplateInfo templateToSaveOrUpdate, string templatePropertyName, string previousName = null);

		bool SaveTemplate(ITemplate template, ITemplateInfo info);

		bool Delete(ITemplateInfo template);

		ITemplate GetTemplate(ITemplateInfo info, bool createNewIfNotFound);

		ITemplateInfo ReloadTemplateInfo(ITemplate template);

		void ReconcileAllTemplates();

		TemplateInfo ReconcileTemplate(string templateFile);

		string GetRepositoryIdFromTemplateDirectoryEntry(Guid entityId);
	}
}
