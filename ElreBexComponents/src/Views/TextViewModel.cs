/*
 * View model for a text report component: it exposes the configured text and an editing flag for
 * binding, and lets the user replace the text through a modal editor. The editor opens either
 * through the routed EditTextCommand or through an entry in the component's task list. Text is
 * read and written through a property built over a holder of the TextConfiguration, so edits land
 * in the configuration, while IsEditing lives only in the view model. Both property factories are
 * given OnPropertyChangedEvent as their change callback.
 */
#region [Using Directives]

using System;
using System.Linq.Expressions;
using System.Windows.Input;
using IDataProvider = ValbeLia.IxtadorCore.Domain.Model.IDataProvider;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Services;

#endregion

namespace ValbeLia.ElreBex.Views
{
	public class TextViewModel : ReportComponentViewModel
	{
		#region [Feature: Types]

		private static readonly Type ClassType;

		#endregion

		#region [Feature: Data]

		public static readonly RoutedUICommand EditTextCommand;
		public static readonly string TextPropertyName;
		public static readonly string IsEditingPropertyName;

		private readonly PrincipalHolder<TextConfiguration> textConfigurationHolder;
		private readonly PrincipalProperty<TextConfiguration, string> textProperty;
		private readonly ViewModelProperty<bool> isEditingProperty;

		private ViewModelPropertyFactory<TextViewModel> vmPropertyFactory;
		private PropertyFactory<TextViewModel, TextConfiguration> configPropertyFactory;
		private const string EditText = "Edit Text";

		#endregion

		#region [Feature: Lifecycle]

		static TextViewModel()
		{
			ClassType = typeof(TextViewModel);

			TextPropertyName = TypeUtil.GetPropertyName<TextViewModel>(x => x.Text);
			// IsEditingPropertyName keys the view-model property created in the constructor;
			// taking names from expressions keeps them in step with the property names.
			IsEditingPropertyName = TypeUtil.GetPropertyName<TextViewModel>(x => x.IsEditing);

			EditTextCommand = GuiUtil.CreateRoutedUICommand(ClassType, "EditTextCommand");
		}

		public TextViewModel(TextConfiguration configuration, IDataProvider dataProvider)
		{
			// The class-level binding sends EditTextCommand to the editor handler, and CanExecute
			// is always set to true, so the command is never disabled.
			RegisterClassCommandBinding(ClassType, EditTextCommand, (sender, executedRoutedEventArgs) => EditTextCommandExecutedRoutedEventHandler(sender, executedRoutedEventArgs), (sender, e) => { e.CanExecute = true; });

			// dataProvider must not be null here; designMode is kept because Dispose uses it to
			// decide whether the configuration itself is disposed.
			designMode = dataProvider.IsDesignTime;
			vmPropertyFactory = new ViewModelPropertyFactory<TextViewModel>(OnPropertyChangedEvent);
			vmPropertyFactory.CreateProperty(IsEditingPropertyName, "", "", out isEditingProperty, false);

			textConfigurationHolder = new PrincipalHolder<TextConfiguration>(configuration);
			configPropertyFactory = new PropertyFactory<TextViewModel, TextConfiguration>(textConfigurationHolder, OnPropertyChangedEvent);

			// Text is bound to TextConfiguration.Text through the holder, so reads and writes go
			// to the configuration object.
			configPropertyFactory.CreateProperty(p => p.Text, out textProperty);

			// The task calls the handler with a null sender and null args, which the handler never
			// reads.
			tasks.Add(new ReportComponenTask() { Label = EditText, Task = () => { EditTextCommandExecutedRoutedEventHandler(null, null); } });
		}

		#endregion

		#region [Feature: Binding]

		public string Text
		{
			get
			{
				return textProperty.Value;
			}

			set
			{
				textProperty.Value = value;
			}
		}

		public bool IsEditing
		{
			get
			{
				return isEditingProperty.Value;
			}

			set
			{
				isEditingProperty.Value = value;
			}
		}

		public string Header
		{
			get
			{
				return "";
			}
		}
		#endregion

		#region [Feature: Functionality]

		private void EditTextCommandExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
		{
			var service = new TextEditorService(Text);

			// Text is replaced only when ShowDialog returns true; a cancelled dialog leaves the
			// configuration unchanged.
			if (service.ShowDialog())
			{
				Text = service.Text;
			}
		}

		#endregion

		#region [Feature: Dispose]

		public override void Dispose()
		{
			textConfigurationHolder.Dispose();

			// Outside design mode the configuration is disposed together with the view model; in
			// design mode it is left alive.
			if (!designMode)
			{
				textConfigurationHolder.Principal?.Dispose();
			}

			tasks.Clear();
			configPropertyFactory.Dispose();
			vmPropertyFactory.Dispose();
			base.Dispose();
		}
		#endregion
	}
}
