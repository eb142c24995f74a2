using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;

namespace ValbeLia.IxtadorSuite.Screens.AboutScreen
{
	public class AboutViewModel : ViewModel
	{
		public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
		private readonly Property<bool?> completionStatus;
		public bool? CompletionStatus
		{
			get { return completionStatus.Value; }
		}

		public string VersionInfo
		{
			get 
			{
				Version version = Assembly.GetEntryAssembly().GetName().Version;

				return string.Format("{0} {1}.{2}.{3} (Build {4})", Resources.VersionPhrase,
					version.Major,
					version.Minor,
					version.Build,
					version.Revision);
			}
		}

		private static readonly Type ClassType = typeof(AboutViewModel);
		/// <summary>
		/// ClassType must stay declared above this line, because static initializers run in text
		/// order and it would still be null here otherwise.
		/// </summary>
		public static readonly RoutedUICommand OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
		/// <summary>
		/// Read once for the type: the executing assembly must carry an AssemblyCopyrightAttribute,
		/// and the first one returned is used.
		/// </summary>
		private static readonly string copyrightPhrase = ((AssemblyCopyrightAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;

		public string CopyrightInfo
		{
			get { return copyrightPhrase; }
		}

		public AboutViewModel()
		{
			RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted, null);

			propertyFactory = new PropertyFactory<AboutViewModel>(OnPropertyChangedEvent);

			propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatus);
		}

		private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			completionStatus.Value = true;
		}

		private static string GetPropertyName(Expression<Func<AboutViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		PropertyFactory<AboutViewModel> propertyFactory;
		public override void Dispose()
		{
			base.Dispose();

			propertyFactory.Dispose();
		}
	}
}
