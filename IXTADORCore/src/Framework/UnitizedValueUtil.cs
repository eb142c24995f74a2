/*
 * Extension helpers edit a property holding a UnitizedValue<double> from text. Each edit replaces
 * the whole immutable value with one built from the new half and the existing other half. NaN
 * stands for a missing number and a null Unit for a missing unit, and the property is cleared to
 * null when both halves would be missing. The CreateDouble factories build values with the same
 * NaN and null conventions.
 */
using System.ComponentModel;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.IxtadorCore.Framework
{
    public static class UnitizedValueUtil
    {
        public static void ChangeValue<T>(this PrincipalProperty<T, UnitizedValue<double>> principalProperty, string newValue) where T : class, INotifyPropertyChanged
        {
            if (principalProperty == null)
            {
                return;
            }

            var unitizedValue = principalProperty.Value;
            var newUnit = unitizedValue == null ? null : unitizedValue.Unit;

            // Clears the property only when the text is empty and there is no unit; empty text
            // with a unit keeps the unit with NaN, and non-numeric text makes double.Parse throw.
            principalProperty.Value =
                (string.IsNullOrEmpty(newValue) && newUnit == null)
                    ? null :
                    new UnitizedValue<double>(string.IsNullOrEmpty(newValue) ? double.NaN : double.Parse(newValue), newUnit);
        }

        public static void ChangeUnit<T>(this PrincipalProperty<T, UnitizedValue<double>> principalProperty, string newUnit) where T : class, INotifyPropertyChanged
        {
            if (principalProperty == null)
            {
                return;
            }

            var unitizedValue = principalProperty.Value;
            var value = unitizedValue == null ? double.NaN : unitizedValue.Value;

            // For example, NaN with empty unit text clears the property, while a value of 5 with
            // empty unit text still builds a new Unit from that text.
            principalProperty.Value =
                (double.IsNaN(value) && string.IsNullOrEmpty(newUnit))
                    ? null : new UnitizedValue<double>(value, new Unit(newUnit));
        }

        public static UnitizedValue<double> CreateDouble(double value, Unit unit)
        {
            return new UnitizedValue<double>(value, unit);
        }

        public static UnitizedValue<double> CreateDouble(Unit unit)
        {
            return new UnitizedValue<double>(double.NaN, unit);
        }

        public static UnitizedValue<double> CreateDouble()
        {
            return new UnitizedValue<double>(double.NaN, null);
        }
    }
}
