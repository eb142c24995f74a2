using System;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Xml;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// Converts ConfigurationData <-> XML.
	/// </summary>
	public class ConfigurationDatatXml
	{
		/// <summary>
		/// Convert a xml string the properties of the target object.
		/// </summary>
		/// <typeparam name="T">A Comment object.</typeparam>
		/// <param name="to">The target ConfigurationData object.</param>
		/// <param name="from">The source ConfigurationData element.</param>
		/// <returns>Returns a target ConfigurationData object with properties set by the source XML string.</returns>
		public static T Convert<T>(T to, XElement from) where T : ICustomSerializable
		{
			// A null target or source returns to unchanged rather than throwing.
			if (to == null || from == null) return to;
			IPhysician p = new Physician();
			ILocation l = new Location();
			IReliability r = new Reliability();
			IExaminer e = new Examiner();
			IFacility f = new Facility();

			// These checks are not exclusive. A target implementing several interfaces is filled
			// by each matching block, and every block reads the same Name attribute.
			if (to is IPhysician)
			{
				try
				{
					p = (IPhysician)to;
					p.Name = XmlUtil.ToString(from.Attribute("Name"));
					// EntityId is reset to Guid.Empty instead of being read from XML, so an
					// imported item carries no id from the file.
					p.EntityId = Guid.Empty;
				}
				catch (Exception)
				{
					// The caught exception is not kept; the message shows whatever Name holds at
					// that point.
					throw new FrameworkException(string.Format("Error converting from xml; Physician '{0}'", p.Name));
				}
			}
			if (to is ILocation)
			{
				try
				{
					l = (ILocation)to;
					l.Name = XmlUtil.ToString(from.Attribute("Name"));
					l.EntityId = Guid.Empty;
				}
				catch (Exception)
				{
					throw new FrameworkException(string.Format("Error converting from xml; Location '{0}'", l.Name));
				}
			}
			if (to is IExaminer)
			{
				try
				{
					e = (IExaminer) to;
					e.Name = XmlUtil.ToString(from.Attribute("Name"));
					e.EntityId = Guid.Empty;
				}
				catch (Exception)
				{
					throw new FrameworkException(string.Format("Error converting from xml; Examiner '{0}'", e.Name));
				}
			}
			if (to is IReliability)
			{
				try
				{
					r = (IReliability)to;
					r.Name = XmlUtil.ToString(from.Attribute("Name"));
					r.EntityId = Guid.Empty;
				}
				catch (Exception)
				{
					throw new FrameworkException(string.Format("Error converting from xml; Reliability '{0}'", r.Name));
				}
			}
			// A facility keeps its EntityId; only the name, address and contact attributes are
			// read.
			if (to is IFacility)
			{
				try
				{
					f = (IFacility) to;
					f.Name = XmlUtil.ToString(from.Attribute("Name"));
					f.Address1 = XmlUtil.ToString(from.Attribute("Address1"));
					f.Address2 = XmlUtil.ToString(from.Attribute("Address2"));
					f.City = XmlUtil.ToString(from.Attribute("City"));
					f.State = XmlUtil.ToString(from.Attribute("State"));
					f.Zip = XmlUtil.ToString(from.Attribute("Zip"));
					f.Country = XmlUtil.ToString(from.Attribute("Country"));
					f.Phone = XmlUtil.ToString(from.Attribute("Phone"));
					f.Fax = XmlUtil.ToString(from.Attribute("Fax"));
					f.Url = XmlUtil.ToString(from.Attribute("Url"));
					f.Email = XmlUtil.ToString(from.Attribute("Email"));
				}
				catch (Exception)
				{
					throw new FrameworkException(string.Format("Error converting from xml; Facility '{0}'", f.Name));
				}
			}
			// A target matching none of the interfaces comes back unchanged.
			return to;
		}

		/// <summary>
		/// Convert a xml string the properties of the target object.
		/// </summary>
		/// <param name="to">The target Xml element.</param>
		/// <param name="from">The source ConfigurationData element.</param>
		/// <returns>Returns a target Xml element with values set by the source ConfigurationData.</returns>
		public static XElement Convert(XElement to, Model.IPredefinedComment from)
		{
		
			// Writes the same attributes and RtfText child as PredefinedCommentXml.Convert. Add
			// appends, so repeat calls on one element add more RtfText children.
			if (to == null || from == null) return to;

			try
			{
				to.SetAttributeValue(PredefinedCommentXmlMonikers.AttributeName, from.Name);
				to.SetAttributeValue(PredefinedCommentXmlMonikers.AttributeType, from.CommentType);
				to.SetAttributeValue(PredefinedCommentXmlMonikers.AttributeEntityId, from.EntityId);
				to.Add(new XElement(PredefinedCommentXmlMonikers.ElementRtfText, from.RtfText));

				return to;
			}
			catch (Exception)
			{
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
			// The literal element name matches
			// PredefinedCommentXmlMonikers.ElementPredefinedComment; null in gives null out.
			return from != null
				? Convert(new XElement("PredefinedComment"), from)
				: null;
		}

		/// <summary>
		/// A factory method to construct a strongly typed XML ConfigurationData.
		/// </summary>
		/// <param name="from">A <see cref="XElement"/> containing predefined comment data.</param>
		/// <returns>Returns a new strongly typed XML ConfigurationData.</returns>
		public static T Convert<T>(XElement from) where T : ICustomSerializable, new()
		{
			return Convert(new T(), from);
		}
	}
}
