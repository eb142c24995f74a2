/*
 * Describes a stored template's catalogue entry: identity, name, type, favorite and default flags,
 * thumbnail bytes, page count and repository key, with change notification and serialization from
 * the inherited interfaces.
 */
using System;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Domain;

namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
    public interface ITemplateInfo : INotifyPropertyChanged, ISerializable
    {
        Guid EntityId { get; set; }
        ShortText Name { get; set; }
        string NameString { get; }
        TemplateType Type { get; set; }
        bool IsFavorite { get; set; }
        bool IsDefault { get; set; }
        byte[] Thumbnail { get; set; }
        int PageCount { get; set; }
        string RepositoryId { get; set; }

        /// <summary>
        /// Takes a property name, so change tracking can be reset for one property at a time.
        /// </summary>
        void ResetIsChanged(string propertyName);
    }
}
