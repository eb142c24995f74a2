/*
 * Converts template info to and from a TemplateInfo XML element. Scalar values travel as
 * attributes and the thumbnail as a base64 child element. Reading fills an existing object, or a
 * new T, from the attributes; writing sets the attributes on a given or new element and appends
 * the thumbnail. A thumbnail failure is only logged as a warning, while any other failure is
 * logged and rethrown as a FrameworkException.
 */
namespace ValbeLia.IxtadorCoreReporting.Data
{
    using System;
    using System.Xml.Linq;
    using global::NLog;
    using IxtadorCore.Framework;
    using IxtadorCore.Xml;
    using Domain;
    using IxtadorCore.Domain.ModelProperties;
    using Interfaces;
    using Logger = NLog.Logger;

    public class TemplateInfoXml
    {
        private const string ElementMoniker = "TemplateInfo";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static readonly string NameMoniker = "Name";
        public static readonly string TypeMoniker = "Type";
        public static readonly string IsFavoriteMoniker = "IsFavorite";
        public static readonly string IsDefaultMoniker = "IsDefault";
        public static readonly string EntityIdMoniker = "EntityId";
        public static readonly string VersionMoniker = "Version";
        public static readonly string ThumbnailMoniker = "Thumbnail";
        public static readonly string PageCountMoniker = "PageCount";
        public static readonly string RepositoryIdMoniker = "RepositoryId";

        #region Conversions

        /// <summary>
        /// Returns to untouched if either argument is null or to is not a TemplateInfo. A missing
        /// EntityId attribute keeps the existing id, a missing flag reads as false and a missing
        /// PageCount gives 0. Flags are compared in lowercase with "true", so "True" sets a flag
        /// and "yes" clears it.
        /// </summary>
        public static T Convert<T>(T to, XElement from) where T : class, ITemplateInfo
        {
            if (to == null || from == null || !(to is TemplateInfo))
            {
                return to;
            }

            try
            {
                var fromAttributeEntityIdMoniker = XmlUtil.ToString(from.Attribute(EntityIdMoniker));

                if (fromAttributeEntityIdMoniker != null)
                {
                    to.EntityId = new Guid(fromAttributeEntityIdMoniker);
                }

                to.Name = new ShortText(XmlUtil.ToString(from.Attribute(NameMoniker)));
                to.Type = Enumeration<TemplateType>.Convert(XmlUtil.ToString(from.Attribute(TypeMoniker)));

                to.IsFavorite = XmlUtil.ToString(from.Attribute(IsFavoriteMoniker)) != null &&
                                XmlUtil.ToString(from.Attribute(IsFavoriteMoniker)).ToLower().Equals("true");
                to.IsDefault = XmlUtil.ToString(from.Attribute(IsDefaultMoniker)) != null &&
                               XmlUtil.ToString(from.Attribute(IsDefaultMoniker)).ToLower().Equals("true");
                // A PageCount that is not an integer throws a FormatException, which the outer
                // handler turns into a FrameworkException.
                to.PageCount = from.Attribute(PageCountMoniker) == null
                    ? 0
                    : System.Convert.ToInt32(from.Attribute(PageCountMoniker)?.Value);

                to.RepositoryId = XmlUtil.ToString(from.Attribute(RepositoryIdMoniker));

                try
                {
                    // The thumbnail is read only when the element has children. Invalid base64 is
                    // caught and logged here, and the previous thumbnail is kept, because the
                    // assignment never runs.
                    var xElementValue = from.HasElements ? from.Element(ThumbnailMoniker)?.Value : null;
                    to.Thumbnail = xElementValue != null
                        ? System.Convert.FromBase64String(xElementValue)
                        : null;
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex.Message);
                    Logger.Warn($"Error converting thumbnail from xml in Template '{to.Name}'");

                }
                return to;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw new FrameworkException($"Error converting from xml in Template '{to.Name}'");
            }
        }

        /// <summary>
        /// SetAttributeValue replaces an attribute of the same name, and a null value removes it,
        /// so a null RepositoryId writes no attribute. Bools are written as "true" or "false",
        /// which the reader accepts. Every call appends a new Thumbnail child, so writing into the
        /// same element twice leaves two of them.
        /// </summary>
        public static XElement Convert(XElement to, ITemplateInfo from)
        {
            if (to == null || from == null)
            {
                return to;
            }

            try
            {
                to.SetAttributeValue(EntityIdMoniker, from.EntityId);
                to.SetAttributeValue(NameMoniker, from.Name);
                to.SetAttributeValue(TypeMoniker, from.Type);
                to.SetAttributeValue(IsFavoriteMoniker, from.IsFavorite);
                to.SetAttributeValue(IsDefaultMoniker, from.IsDefault);
                to.SetAttributeValue(PageCountMoniker, from.PageCount);
                to.SetAttributeValue(RepositoryIdMoniker, from.RepositoryId);

                try
                {
                    if (from.Thumbnail != null)
                    {
                        to.Add(new XElement(ThumbnailMoniker, System.Convert.ToBase64String(from.Thumbnail)));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex.Message);
                    Logger.Warn($"Error converting thumbnail from xml in Template '{to.Name}'");

                }
                return to;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw new FrameworkException($"Error converting from xml in Template '{to.Name}'");
            }
        }
        /// <summary>
        /// Null in gives null out; otherwise the values are written into a new TemplateInfo
        /// element.
        /// </summary>
        public static XElement Convert(ITemplateInfo from)
        {
            return from != null ? Convert(new XElement(ElementMoniker), from) : null;
        }

        /// <summary>
        /// The new T comes from its parameterless constructor, so if the XML has no EntityId, the
        /// id that constructor assigned is kept.
        /// </summary>
        public static T Convert<T>(XElement from) where T : TemplateInfo, new()
        {
            return Convert<T>(new T(), from);
        }
        #endregion
    }
}
