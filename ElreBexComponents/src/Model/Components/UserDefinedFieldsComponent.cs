/*
 * A report component that carries a UserDefinedFieldsConfiguration and can be built fresh, copied
 * from another component, or rebuilt from a serialized object source. Every public constructor
 * funnels into the private one, which gets the configuration from an IValueChooser: the fresh and
 * copy paths wrap an Initializer in a DelegateValueChooser, while the deserializing path draws
 * from the object source keyed by ConfigurationPropertyName. Serialize writes under that same key,
 * so the two must agree. Change tracking is delegated to the stored configuration, which is also
 * handed to both view models.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Source.ValbeLia.ElreBex.Model.Components;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
	public class UserDefinedFieldsComponent : Component, IUserDefinedFieldsComponent
	{
		#region Initializer, classes & structs

		/// <summary>
		/// Plain holder through which the fresh and copy constructors pass a prepared configuration
		/// to the shared private constructor.
		/// </summary>
		private class Initializer : IUserDefinedFieldsComponent //this is used to set properties initially
		{
			public UserDefinedFieldsConfiguration Configuration
			{
				get;
				set;
			}
		}

		#endregion


		#region Properties & member variables

        /// <summary>
        /// Name assigned to the serializer at the start of Serialize.
        /// </summary>
        public const string Moniker = "UserDefinedFieldsComponent";
        /// <summary>
        /// Version stamped by SerializableUtil.WriteVersion before the base data is written.
        /// </summary>
        public const string VersionValue = "1.0";
		/// <summary>
		/// Key derived from the Configuration property through an expression; renaming the property
		/// changes this key, which Serialize and the deserializing constructor both use.
		/// </summary>
		private static readonly String ConfigurationPropertyName = TypeUtil.GetPropertyName<UserDefinedFieldsComponent>(x => x.Configuration);

		/// <summary>
		/// Assigned once in the constructor and never swapped, so edits happen inside the
		/// configuration object itself.
		/// </summary>
		private readonly UserDefinedFieldsConfiguration configuration;
		public UserDefinedFieldsConfiguration Configuration
		{
			get
            {
	            return this.configuration;
			}
		}

		#endregion


		#region Construction & destruction

		/// <summary>
		/// Starts with a new default UserDefinedFieldsConfiguration.
		/// </summary>
		public UserDefinedFieldsComponent( )
			: this( new DelegateValueChooser<IUserDefinedFieldsComponent>( new Initializer( ) { Configuration = new UserDefinedFieldsConfiguration( ) } ) )
		{ }

		/// <summary>
		/// Accepts any report component and forwards it, cast with as, to the copy constructor.
		/// </summary>
		public UserDefinedFieldsComponent( IReportComponent other )
			: this( other as UserDefinedFieldsComponent )
		{ }

		/// <summary>
		/// Builds a new configuration with the UserDefinedFieldsConfiguration copy constructor, so
		/// this component gets its own configuration object rather than the other's instance.
		/// </summary>
		public UserDefinedFieldsComponent( UserDefinedFieldsComponent other )
			: this( new DelegateValueChooser<IUserDefinedFieldsComponent>( new Initializer( ) { Configuration = new UserDefinedFieldsConfiguration( other.Configuration ) } ) )
		{ }

		/// <summary>
		/// Rebuilds the component from an object source holding data written by Serialize.
		/// </summary>
		public UserDefinedFieldsComponent( IObjectSource objectSource )
			: this( new DeserializerValueChooser<IUserDefinedFieldsComponent>( objectSource ) )
		{ }

		/// <summary>
		/// Passes the shared component type to the base, then asks the chooser for the
		/// configuration: ChooseSerializable receives both the getter and the property's type, and
		/// its result is called with ConfigurationPropertyName to produce the value.
		/// </summary>
		private UserDefinedFieldsComponent( IValueChooser<IUserDefinedFieldsComponent> initialValueChooser )
			: base( ComponentType<UserDefinedFieldsComponentType>.Instance )
		{
			this.configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType( () => this.Configuration ) ).Invoke( ConfigurationPropertyName );
        }
		#endregion


		#region Methods

        /// <summary>
        /// Ignores designMode and size; the view model gets the base class's
        /// componentConfiguration, this configuration and the data provider.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel( Boolean designMode, IDataProvider dataProvider, Nullable<System.Windows.Size> size = default( Nullable<System.Windows.Size> ) )
        {
            return new UserDefinedFieldsComponentViewModel( componentConfiguration, this.configuration, dataProvider );
        }
	
		public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel( )
		{
            return new ComponentConfigurationViewModel( this.configuration );
		}

		/// <summary>
		/// Writes the name, the version, the base data and then the configuration in that order;
		/// the configuration key must match what the IObjectSource constructor reads.
		/// </summary>
		public override void Serialize( ISerializer serializer )
		{
            serializer.Name = UserDefinedFieldsComponent.Moniker;

			SerializableUtil.WriteVersion( serializer, UserDefinedFieldsComponent.VersionValue );

			base.Serialize( serializer );

			serializer.WriteValue( UserDefinedFieldsComponent.ConfigurationPropertyName, this.configuration );
		}

		/// <summary>
		/// Only the configuration's change state is consulted; nothing from the base component is
		/// checked.
		/// </summary>
		public override Boolean IsChanged( )
		{
			return this.configuration.IsChanged();
		}

		public override void ResetIsChanged( )
		{
			this.configuration.ResetIsChanged();
		}

		/// <summary>
		/// Does nothing; no resources are released here.
		/// </summary>
		public override void Dispose()
		{
			return;
		}

		#endregion
	}
}
