using System;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Xml;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// Converts IPredefinedComment <-> XML
	/// </summary>
	public class PredefinedCommentXml
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Convert a xml string the properties of the target object.
		/// </summary>
		/// <typeparam name="T">A IPredefinedComment object.</typeparam>
		/// <param name="to">The target PredefinedComment object.</param>
		/// <param name="from">The source PredefinedComment element.</param>
		/// <returns>Returns a target PredefinedComment object with properties set by the source XML string.</returns>
		public static T Convert<T>(T to, XElement from) where T : class, Model.IPredefinedComment
		{
			// A null target or source returns to unchanged rather than throwing.
			if (to == null || from == null) return to;
			try
			{
				// Only a PredefinedComment takes EntityId from XML. With the attribute absent it
				// keeps its current id. A malformed Guid throws and is rethrown as
				// FrameworkException.
				if (to is PredefinedComment)
				{
					var entityId = XmlUtil.ToString(from.Attribute(PredefinedCommentXmlMonikers.AttributeEntityId));
					var x = (PredefinedComment) (object) to;
					if (entityId != null)
						x.EntityId = new Guid(entityId);
				}
				to.Name = XmlUtil.ToString(from.Attribute(PredefinedCommentXmlMonikers.AttributeName));
				to.CommentType = Enumeration<PredefinedCommentType>.Convert(XmlUtil.ToString(from.Attribute(PredefinedCommentXmlMonikers.AttributeType)));
				// Only the first RtfText child is used; with none, RtfText keeps its previous
				// value.
				if (from.HasElements)
				{
					foreach (var element in from.Elements())
					{
						if (element.Name == PredefinedCommentXmlMonikers.ElementRtfText)
						{
							to.RtfText = element.Value;
							break;
						}
					}
				}
				return to;
			}
			catch (Exception e)
			{
				// Only the message is logged; the thrown exception does not carry the original,
				// and to.Name may already hold the value read from XML.
				Logger.Error(e.Message);
				throw new FrameworkException(string.Format("Error converting from xml; PredefinedComment '{0}'", to.Name));
			}
		}

		/// <summary>
		/// Convert a xml string the properties of the target object.
		/// </summary>
		/// <param name="to">The target Xml element.</param>
		/// <param name="from">The source PredefinedComment element.</param>
		/// <returns>Returns a target Xml element with values set by the source PredefinedComment.</returns>
		public static XElement Convert(XElement to, Model.IPredefinedComment from)
		{
			if (to == null || from == null) return to;
			try
			{
				// SetAttributeValue removes the attribute when the value is null, so a null Name
				// leaves no Name attribute.
				to.SetAttributeValue(PredefinedCommentXmlMonikers.AttributeName, from.Name);
				to.SetAttributeValue(PredefinedCommentXmlMonikers.AttributeType, from.CommentType);
				to.SetAttributeValue(PredefinedCommentXmlMonikers.AttributeEntityId, from.EntityId);
				// Add appends, so converting into the same element twice gives two RtfText
				// children; the reader uses only the first.
				to.Add(new XElement(PredefinedCommentXmlMonikers.ElementRtfText, from.RtfText));

				return to;
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				throw new FrameworkException(string.Format("Error converting from PredefinedComment; '{0}'", to.Name));
			}
		}

		/// <summary>
		/// Convert a PredefinedComment to an Xml element.
		/// </summary>
		/// <param name="from">A PredefinedComment instance.</param>
		/// <returns>Returns a XML data structure.</returns>
		public static XElement Convert(Model.IPredefinedComment from)
		{
			return from == null
				? null
				: Convert(new XElement(PredefinedCommentXmlMonikers.ElementPredefinedComment), from);
		}

		/// <summary>
		/// A factory method to construct a strongly typed XML PredefinedComment.
		/// </summary>
		/// <param name="from">A <see cref="XElement"/> containing predefined comment data.</param>
		/// <returns>Returns a new strongly typed XML PredefinedComment.</returns>
		public static T Convert<T>(XElement from) where T : PredefinedComment, new()
		{
			// T starts empty from its parameterless constructor, then is filled from the element.
			return Convert(new T(), from);
		}
	}
}
