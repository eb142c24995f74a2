/*
 * Groups left-ear, right-ear and both-ears results with a calculated-values entity and a group
 * name. The four nested entities are kept in factory-managed properties wired to
 * OnPropertyChangedEvent. Every constructor runs CtorHelper with a value chooser: the default one
 * builds fresh child entities through an Initializer, the copy one reads from another group, and
 * the third reads from an IObjectSource. GroupName lives outside the factory, so CtorHelper and
 * Serialize each handle it in a separate step. Disposing a group disposes its factory and then
 * each child entity.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.GaldaLin.Domain.Model;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public class BkbGroup : NotifyPropertyChanged, IBkbGroup, IDisposable
    {
        public const string Moniker = "BkbGroup";

        /// <summary>
        /// Each name is the key its value is registered under in CtorHelper, and
        /// GroupNamePropertyName is also the key Serialize writes the group name under.
        /// </summary>
        public static readonly string CalculatedPropertyName = GetPropertyName(x => x.CalculatedValues);
        public static readonly string LeftEarPropertyName = GetPropertyName(x => x.LeftEar);
        public static readonly string RightEarPropertyName = GetPropertyName(x => x.RightEar);
        public static readonly string BothPropertyName = GetPropertyName(x => x.BothEars);
        public static readonly string GroupNamePropertyName = GetPropertyName(x => x.GroupName);

        private const string VersionValue = "1.0";

        /// <summary>
        /// Set only in CtorHelper, whose CreateProperty calls also fill the four Property fields
        /// below through their out arguments.
        /// </summary>
        private PropertyFactory<BkbGroup> propertyFactory;
        private Property<BkbCalculated> calculatedProperty;
        private Property<BkbEar> leftEarProperty;
        private Property<BkbEar> rightEarProperty;
        private Property<BkbEar> bothEarsProperty;

        /// <summary>
        /// Every child entity starts as a new instance rather than null, while GroupName, left
        /// unset on the Initializer, starts as null.
        /// </summary>
        public BkbGroup()
        {
            // Initializer thrown away after ctor.
            var init = new Initializer
            {
                BothEars = new BkbEar(),
                CalculatedValues = new BkbCalculated(),
                Group2Calculated = new BkbCalculated(),
                LeftEar = new BkbEar(),
                RightEar = new BkbEar()
            };

            // Group2Calculated is set on the initializer but never read by CtorHelper, so it
            // never reaches this object.
            CtorHelper(new DelegateValueChooser<IBkbGroup>(init));
        }

        /// <summary>
        /// Reads each child entity and the group name from other, which is first passed through
        /// ArgumentUtil.VerifyMandatoryArgument with its parameter name.
        /// </summary>
        public BkbGroup(BkbGroup other)
        {
            CtorHelper(new DelegateValueChooser<BkbGroup>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        public BkbGroup(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<BkbGroup>(objectSource));
        }

        /// <summary>
        /// The factory is created first because the four CreateProperty calls need it and fill the
        /// backing fields. Alongside each selector, ChooseSerializable is given the child's
        /// concrete type, BkbCalculated or BkbEar.
        /// </summary>
        private void CtorHelper(IValueChooser<IBkbGroup> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<BkbGroup>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(
                CalculatedPropertyName,
                out calculatedProperty,
                initialValueChooser.ChooseSerializable(x => x.CalculatedValues, typeof(BkbCalculated)));

            propertyFactory.CreateProperty(
                RightEarPropertyName,
                out rightEarProperty,
                initialValueChooser.ChooseSerializable(x => x.RightEar, typeof(BkbEar)));

            propertyFactory.CreateProperty(
                LeftEarPropertyName,
                out leftEarProperty,
                initialValueChooser.ChooseSerializable(x => x.LeftEar, typeof(BkbEar)));

            propertyFactory.CreateProperty(
                BothPropertyName,
                out bothEarsProperty,
                initialValueChooser.ChooseSerializable(x => x.BothEars, typeof(BkbEar)));

            // The factory properties receive the chooser's result directly, but here that result
            // is called with the property name and the value it returns is assigned to the plain
            // auto-property.
            GroupName = initialValueChooser.Choose(x => x.GroupName)(GroupNamePropertyName);
        }

        /// <summary>
        /// A plain auto-property outside the factory, so it raises no change event and takes no
        /// part in equality; CtorHelper copies it and Serialize saves it.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Backed by a factory-created Property, as are the three ear properties below, so each of
        /// them reads and writes through the Property's Value.
        /// </summary>
        public BkbCalculated CalculatedValues
        {
            get => calculatedProperty.Value;
            set => calculatedProperty.Value = value;
        }

        public BkbEar LeftEar
        {
            get => leftEarProperty.Value;
            set => leftEarProperty.Value = value;
        }

        public BkbEar RightEar
        {
            get => rightEarProperty.Value;
            set => rightEarProperty.Value = value;
        }

        public BkbEar BothEars
        {
            get => bothEarsProperty.Value;
            set => bothEarsProperty.Value = value;
        }

        /// <summary>
        /// Writes the moniker and version, then the factory's values, and last the group name under
        /// GroupNamePropertyName, since the factory does not hold it.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = BkbGroup.Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
            serializer.WriteValue(GroupNamePropertyName, GroupName);
        }

        private static string GetPropertyName(Expression<Func<BkbGroup, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Reference equality returns true at once, and null or any object that is not a BkbGroup
        /// returns false. Otherwise the base comparison and the factories, which hold the four
        /// child entities, must both match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            if (!(obj is BkbGroup other))
            {
                return false;
            }

            return base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Uses the same two parts as Equals, so GroupName is left out of the hash as well.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory.GetHashCode());
        }

        /// <summary>
        /// The factory is disposed first, then each child through its getter. The null-conditional
        /// calls skip any child that is null, for example one set to null after construction.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory.Dispose();

            this.CalculatedValues?.Dispose();
            this.LeftEar?.Dispose();
            this.RightEar?.Dispose();
            this.BothEars?.Dispose();
        }

        /// <summary>
        /// Only the default constructor uses this, to carry the freshly created child entities into
        /// CtorHelper.
        /// </summary>
        private class Initializer : IBkbGroup
        {
            public string GroupName { get; set; }

            public BkbCalculated CalculatedValues { get; set; }

            public BkbCalculated Group2Calculated { get; set; }

            public BkbEar LeftEar { get; set; }

            public BkbEar RightEar { get; set; }

            public BkbEar BothEars { get; set; }

            public void Serialize(ISerializer serializer)
            {
                // no-op
            }
        }
    }
}
