/*
 * Holds two on/off display options for an otoscopy graph, comments and date/time. Each option is
 * kept in a property of a shared factory that raises PropertyChanged under the property's name.
 * The default, copy and deserializing constructors all pass a value chooser to one constructor.
 * That constructor creates the properties, replaces missing options with unselected ones, sets
 * their labels and then lists them for Options.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	public class OtoscopyGraphOptions : OptionsBase
	{
		#region Construction

		/// <summary>
		/// New options start with both comments and date/time selected.
		/// </summary>
		public OtoscopyGraphOptions()
			: this(new DelegateValueChooser<IOtoscopyGraphOptions>(
				new Initializer
				{
					Comments = new Option(true, CommentsMoniker),
					DateTime = new Option(true, DateTimeMoniker)
				}))
		{
		}

		/// <summary>
		/// Each Option is copied, so the new object shares no Option instance with the source.
		/// </summary>
		public OtoscopyGraphOptions(OtoscopyGraphOptions other)
			: this(new DelegateValueChooser<IOtoscopyGraphOptions>(
				new Initializer
				{
					Comments = new Option(other.Comments),
					DateTime = new Option(other.DateTime)
				}))
		{
		}

		public OtoscopyGraphOptions(IObjectSource objectSource)
			: this(new DeserializerValueChooser<IOtoscopyGraphOptions>(objectSource))
		{
		}

		public OtoscopyGraphOptions(IValueChooser<IOtoscopyGraphOptions> initialValueChooser)
		{
			_propertyFactory = new PropertyFactory<Option>((sender, args) => RaisePropertyChangedEvent(args.PropertyName));
			_propertyFactory.CreateProperty(
				CommentsPropertyName,
				out _commentsProperty,
				initialValueChooser.ChooseSerializable(p => p.Comments, TypeUtil.GetType(() => Comments)));

			_propertyFactory.CreateProperty(
				DateTimePropertyName,
				out _dateTimeProperty,
				initialValueChooser.ChooseSerializable(p => p.DateTime, TypeUtil.GetType(() => DateTime)));
			// CtorHelper must run before the list is built: CheckMissingOptions replaces null
			// values first, so SetOptionLabels and the list never see a null option.
			CtorHelper();

			// The list holds the Option objects present at this point, in the order comments then
			// date/time, and is what Options returns and Dispose disposes.
			_options = new List<Option> { Comments, DateTime };
		}

		private void CtorHelper()
		{
			CheckMissingOptions();
			SetOptionLabels();
		}

		#endregion

		#region Implementation of IConfiguration<out TItem>

		public Option Comments
		{
			get => _commentsProperty.Value;
			protected set => _commentsProperty.Value = value;
		}

		public Option DateTime
		{
			get => _dateTimeProperty.Value;
			protected set => _dateTimeProperty.Value = value;
		}
		#endregion

		#region Overrides of Options

		public override IEnumerable<Option> Options => _options;

		#endregion

		#region Internal Serialization

		/// <summary>
		/// Writes the moniker and version "1.0", then lets the factory write both options.
		/// </summary>
		public void Serialize(ISerializer serializer)
		{
			serializer.Name = Moniker;
			serializer.WriteVersion(VersionValue);

			_propertyFactory.Serialize(serializer);
		}

		#endregion

		#region IChanged implementation

		public bool IsChanged()
		{
			return _propertyFactory.IsChanged();
		}

		public void ResetIsChanged()
		{
			_propertyFactory.ResetIsChanged();
		}

		#endregion

		#region Private Part

		private readonly PropertyFactory<Option> _propertyFactory;

		private readonly Property<Option> _commentsProperty;
		private readonly Property<Option> _dateTimeProperty;

		private readonly List<Option> _options;

		public static readonly string CommentsPropertyName =
			GetPropertyName(p => p.Comments);
		public static readonly string DateTimePropertyName =
			GetPropertyName(p => p.DateTime);

		private static string GetPropertyName(Expression<Func<OtoscopyGraphOptions, object>> propertyExpression)
		{
			return propertyExpression.GetPropertyName();
		}

		protected override void SetOptionLabels()
		{
			// Labels are set from resources on every construction, including after loading, so any
			// label in stored data is overwritten.
			_commentsProperty.Value.Label = Resources.CommentPhrase;
			_dateTimeProperty.Value.Label = Resources.DateTimePhrase;
		}

		protected override void SetOptionTooltips()
		{
		}

		/// <summary>
		/// Unlike the parameterless constructor, which selects both options, an option missing from
		/// stored data is created unselected.
		/// </summary>
		protected override void CheckMissingOptions()
		{
			//if empty use defaults
			if (_commentsProperty.Value == null) _commentsProperty.Value = new Option(false, CommentsMoniker);
			if (_dateTimeProperty.Value == null) _dateTimeProperty.Value = new Option(false, DateTimeMoniker);
		}

		/// <summary>
		/// Disposes each listed option before the factory and the base class, and empties the list.
		/// </summary>
		public override void Dispose()
		{
			_options.ForEach(o => o.Dispose());
			_options.Clear();
			_propertyFactory.Dispose();
			base.Dispose();
		}

		// ReSharper disable once ClassNeverInstantiated.Local
		private class Initializer : IOtoscopyGraphOptions
		{
			public Option Comments { get; set; }

			public Option DateTime { get; set; }
		}

		private const string VersionValue = "1.0";

		public const string Moniker = "OtoscopyGraphOptions";
		public const string CommentsMoniker = "Comments";
		public const string DateTimeMoniker = "DateTime";

		#endregion
	}
}
