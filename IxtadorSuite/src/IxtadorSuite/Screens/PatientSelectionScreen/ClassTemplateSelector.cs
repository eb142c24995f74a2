using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
	/// <remarks>
	/// Loosely based on the discussion at: http://stackoverflow.com/questions/1743489/wpf-choose-a-datatemplate-based-on-the-datatype-of-an-object,
	/// which would have worked had we merely been presenting a type that's an implementation of IPrincipalAccessor. Instead the Principal may
	/// be quite a different type alltogether - for example, the audiogram point chart uses a template based on TestResult, when the Principal 
	/// of AudiometryResultViewModel is an Audiogram. As a result we have to look to the principal's datatype, when available, to determine 
	/// which data template to apply.
	/// </remarks>
	[ContentProperty("DataTemplates")]
	public class ClassTemplateSelector: DataTemplateSelector
	{
		/// <summary>
		/// Returns the first template whose data type is the principal's type or a base of it, so
		/// list order decides ties; put more derived types first. Items without a principal
		/// accessor, a null principal, templates with no Type data type, or no match all return
		/// null.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			IPrincipalAccessor principalAccessor = item as IPrincipalAccessor;

			if (principalAccessor == null)
			{
				return null;
			}

			object principal = principalAccessor.Principal;

			if (principal == null)
			{
				return null;
			}

			Type principalType = principal.GetType();

			foreach (var dataTemplate in dataTemplates)
			{
				Type templateType = dataTemplate.DataType as Type;

				if (templateType != null && templateType.IsAssignableFrom(principalType))
				{
					return dataTemplate;
				}
			}

			return null;
		}

		/// <summary>
		/// Exposed as a plain IList so XAML can add templates as content, as named by the
		/// ContentProperty attribute.
		/// </summary>
		public System.Collections.IList DataTemplates { get { return dataTemplates; } }

		#region Member data

		private readonly List<DataTemplate> dataTemplates = new List<DataTemplate>();

		#endregion
	}
}
