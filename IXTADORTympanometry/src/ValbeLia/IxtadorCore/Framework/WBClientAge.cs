/*
 * Adds a string name and id to TympanometryWideBandProperties. Each value is stored as a Property
 * created by a PropertyFactory that forwards changes to OnPropertyChangedEvent. Every constructor
 * runs the base constructor and then CtorHelper, so base state exists before these two properties
 * do. Deserialization checks the stored version before creating anything. Equality and hashing
 * combine the base result with the factory's.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    using System;
    using System.Linq.Expressions;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;

    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    public class WBClientAge : TympanometryWideBandProperties, IWBClientAge, ICustomSerializableEx
    {
        public static readonly string NamePropertyName = GetPropertyName(x => x.Name);

        public static readonly string IdPropertyName = GetPropertyName(x => x.Id);

        public const string Moniker = "WBClientAge";

        private const string VersionValue = "1.0";

        private PropertyFactory<WBClientAge> propertyFactory;

        private Property<string> nameProperty;

        private Property<string> idProperty;

        private string name;

        public string id;

        #region Constructors and Destructor

        public WBClientAge()
        {
            this.CtorHelper(new DelegateValueChooser<WBClientAge>(null));
        }

        public WBClientAge(WBClientAge other)
            : base(other)
        {
            this.CtorHelper(new DelegateValueChooser<WBClientAge>(other.VerifyMandatoryArgument(nameof(other))));
        }

        public WBClientAge(IObjectSource objectSource)
            : base(objectSource)
        {
            // CreateValueChooser runs as the argument to CtorHelper, so an unsupported version
            // throws before any property is created.
            this.CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument(nameof(objectSource))));
        }

        #endregion

        /// <summary>
        /// Right after construction, Name and Id are never null: a null initial value is replaced
        /// with String.Empty, so a copy of an object whose Name is null gets Name "".
        /// </summary>
        protected  void CtorHelper(IValueChooser<WBClientAge> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<WBClientAge>((sender, e) => this.OnPropertyChangedEvent(sender, e));

            this.propertyFactory.CreateProperty(NamePropertyName, out this.nameProperty, initialValueChooser.Choose(x => x.Name));

            if (this.nameProperty.Value == null)
            {
                this.nameProperty.Value = String.Empty;
            }

            this.propertyFactory.CreateProperty(IdPropertyName, out this.idProperty, initialValueChooser.Choose(x => x.Id));

            if (this.idProperty.Value == null)
            {
                this.idProperty.Value = String.Empty;
            }
        }


        public override string TestDescription => Moniker;

        #region Properties

        public override bool IsEmpty{ get;}

        public string Name
        {
            get => this.nameProperty.Value;

            set => this.nameProperty.Value = value;
        }

        public string Id
        {
            get => this.idProperty.Value;

            set => this.idProperty.Value = value;
        }
        #endregion
        private static string GetPropertyName(Expression<Func<WBClientAge, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region Overrides of TympanometryWideBandProperties
        /// <summary>
        /// Two objects are the same kind only when both Name and Id match by string value. For
        /// example, Name "A" and Id "1" on both match whatever other settings differ. Any other
        /// type gives false.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            var test = other as WBClientAge;

            if (test != null)
            {
                if (object.Equals(this.Name, test.Name) && object.Equals(this.Id, test.Id))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Runs the base copy constructor and then copies Name and Id through CtorHelper.
        /// </summary>
        public override ITest Clone()
        {
            return new WBClientAge(this);
        }


        #endregion

        #region Member: Object

        /// <summary>
        /// Requires the same type, equal base data and equal factories; the same reference
        /// short-circuits to true.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            var other = obj as WBClientAge;
            return (other != null) && (base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory));
        }

        public override string ToString()
        {
            var type = typeof(WBClientAge);
            // Shows only the type name and EntityId; CreateStateSnapshot gives the fuller text.
            return $"{type.Name}: Entity Id = {this.EntityId}";
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory);
        }


        #endregion

        #region Other stuff

        public override string CreateStateSnapshot()
        {
            // When propertyFactory is not yet set, the null-conditional leaves only the base text
            // and a trailing comma.
            return base.ToString() + ", " + this.propertyFactory?.ToString();
        }
        private void OnMyPropertyChanged(string propertyName)
        {
        }

        #endregion


        #region ISerializable

        /// <summary>
        /// A null serializer writes nothing; otherwise the order is base data, then this type's
        /// properties, then its name and version.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            this.propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Accepts only a "Version" entry equal to VersionValue. Any other value throws
        /// FrameworkException with this type's moniker.
        /// </summary>
        private static DeserializerValueChooser<WBClientAge> CreateValueChooser(IObjectSource objectSource)
        {
            string serializationVersion;
            objectSource.Choose("Version", out serializationVersion);

            if (serializationVersion == VersionValue)
            {
                return new DeserializerValueChooser<WBClientAge>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        #endregion

        #region Member: IDisposable

        /// <summary>
        /// Disposes this type's properties before the base, the reverse of construction order.
        /// </summary>
        public override void Dispose()
        {
            this.propertyFactory.Dispose();

            base.Dispose();
        }

        #endregion
    }

    #region WBClientAge Interface

    public interface IWBClientAge
    {
        string Name { get; set; }

        string Id { get; set; }
    }
    #endregion
}
