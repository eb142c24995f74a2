/*
 * Holds three signal-to-noise-ratio averages (right, left and both), each kept in a Property that
 * a PropertyFactory creates and wires to OnPropertyChangedEvent. The three constructors differ
 * only in the value chooser they pass to CtorHelper. That chooser draws starting values from a
 * throwaway Initializer, from another instance, or from an IObjectSource. Serialize writes the
 * moniker and a version, then hands the values to the factory, and Equals, GetHashCode and Dispose
 * also defer to that factory.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.GaldaLin.Domain.Model;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public class BkbCalculated : NotifyPropertyChanged, IBkbCalculated
    {
        public const string Moniker = "BkbCalculated";

        /// <summary>
        /// Each name is read from its property lambda and becomes the key CtorHelper registers that
        /// Property under, so these constants follow any rename of the properties.
        /// </summary>
        public static readonly string RightSnrLossAvgPropertyName = GetPropertyName(x => x.RightSnrLossAverage);
        public static readonly string LeftSnrLossAvgPropertyName = GetPropertyName(x => x.LeftSnrLossAverage);
        public static readonly string BothSnrLossAvgPropertyName = GetPropertyName(x => x.BothSnrLossAverage);

        /// <summary>
        /// Serialize writes this version after the moniker and ahead of the property values.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Assigned only in CtorHelper, which every constructor calls, so the accessors, Equals,
        /// GetHashCode and Dispose find it set.
        /// </summary>
        private PropertyFactory<BkbCalculated> propertyFactory;
        private Property<SignalToNoiseRatio> rightEarSnrLossAveragePropert;
        private Property<SignalToNoiseRatio> leftEarSnrLossAveragePropert;
        private Property<SignalToNoiseRatio> bothEarssnrLossAveragePropert;

        /// <summary>
        /// Seeds each value from an Initializer whose properties are never assigned, so all three
        /// start at the default of SignalToNoiseRatio.
        /// </summary>
        public BkbCalculated()
        {
            var init = new Initializer(); // Thrown away after ctor

            CtorHelper(new DelegateValueChooser<IBkbCalculated>(init));
        }

        /// <summary>
        /// Takes each starting value from the getters of other, which is first passed through
        /// ArgumentUtil.VerifyMandatoryArgument with its parameter name.
        /// </summary>
        public BkbCalculated(BkbCalculated other)
        {
            CtorHelper(new DelegateValueChooser<BkbCalculated>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        public BkbCalculated(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<BkbCalculated>(objectSource));
        }

        /// <summary>
        /// The factory must exist before the CreateProperty calls, because each call fills its
        /// backing field through the out argument. The chooser supplies each starting value from
        /// whichever source the calling constructor picked.
        /// </summary>
        private void CtorHelper(IValueChooser<IBkbCalculated> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<BkbCalculated>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(
                RightSnrLossAvgPropertyName,
                out rightEarSnrLossAveragePropert,
                initialValueChooser.Choose(x => x.RightSnrLossAverage));

            propertyFactory.CreateProperty(
                LeftSnrLossAvgPropertyName,
                out leftEarSnrLossAveragePropert,
                initialValueChooser.Choose(x => x.LeftSnrLossAverage));

            propertyFactory.CreateProperty(
                BothSnrLossAvgPropertyName,
                out bothEarssnrLossAveragePropert,
                initialValueChooser.Choose(x => x.BothSnrLossAverage));
        }

        public SignalToNoiseRatio RightSnrLossAverage
        {
            get => rightEarSnrLossAveragePropert.Value;
            set => rightEarSnrLossAveragePropert.Value = value;
        }

        public SignalToNoiseRatio LeftSnrLossAverage
        {
            get => leftEarSnrLossAveragePropert.Value;
            set => leftEarSnrLossAveragePropert.Value = value;
        }

        public SignalToNoiseRatio BothSnrLossAverage
        {
            get => bothEarssnrLossAveragePropert.Value;
            set => bothEarssnrLossAveragePropert.Value = value;
        }

        public void Serialize(ISerializer serializer)
        {
            // The moniker and version are written before any of the values the factory writes.
            serializer.Name = BkbCalculated.Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        private static string GetPropertyName(Expression<Func<BkbCalculated, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Reference-equal objects return true at once, and null or any object that is not a
        /// BkbCalculated returns false. Otherwise the base comparison and the two factories, which
        /// hold the three values, must both agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            if (!(obj is BkbCalculated other))
            {
                return false;
            }

            return base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Built from the same two parts that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Releases only the factory; the three values are not disposed here.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory.Dispose();
        }

        /// <summary>
        /// Used only by the default constructor as a source of starting values.
        /// </summary>
        private class Initializer : IBkbCalculated
        {
            public SignalToNoiseRatio RightSnrLossAverage { get; set; }
            public SignalToNoiseRatio LeftSnrLossAverage { get; set; }
            public SignalToNoiseRatio BothSnrLossAverage { get; set; }

            public void Serialize(ISerializer serializer)
            {
                // no-op
            }
        }
    }
}
