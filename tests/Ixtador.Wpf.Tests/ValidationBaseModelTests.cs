/*
 * Tests ValidationBaseModel on a Clinic with three rules. Name is Required, Level has a Range of 0
 * to 120, and the IsRequire rule on SendsMail names Email, so a true SendsMail asks for an Email.
 * Where the IsRequire rule is checked, the test first fills IsRequireProperties from
 * GetIsRequiredValidations. Validate gathers errors per property, and GetErrors(null) returns them
 * all. ValidateProperty re-checks one property and clears its errors when the new value passes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Ixtador.Wpf.Attributes;
using Ixtador.Wpf.Model;
using TestSupport;
using Xunit;

namespace Ixtador.Wpf.Tests
{
    public class ValidationBaseModelTests
    {
        static ValidationBaseModelTests() => MonoWpfTypes.Register();

        private class Clinic : ValidationBaseModel
        {
            [Required(ErrorMessage = "Name is missing")]
            public string Name { get; set; }

            [Range(0, 120, ErrorMessage = "Level out of range")]
            public int Level { get; set; }

            /// <summary>
            /// The error is recorded under Email, the named property, not under SendsMail.
            /// </summary>
            [IsRequire(nameof(Email), ErrorMessage = "Email is missing")]
            public bool SendsMail { get; set; }

            public string Email { get; set; }
        }

        [Fact]
        public void ValidateGathersAnnotationAndRequireErrorsPerProperty()
        {
            // Name is null, Level 130 is above 120, and SendsMail is true with no Email, which
            // gives one error on each of three properties.
            var clinic = new Clinic { Level = 130, SendsMail = true };
            clinic.IsRequireProperties = clinic.GetIsRequiredValidations(clinic);
            var changed = new List<string>();
            clinic.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

            clinic.Validate();

            Assert.True(clinic.HasErrors);
            Assert.False(clinic.IsValid);
            Assert.Equal(new[] { "Name is missing" }, clinic.GetErrors(nameof(Clinic.Name)).Cast<string>());
            Assert.Equal(new[] { "Level out of range" }, clinic.GetErrors(nameof(Clinic.Level)).Cast<string>());
            Assert.Equal(new[] { "Email is missing" }, clinic.GetErrors(nameof(Clinic.Email)).Cast<string>());
            // A property without errors gives null, not an empty list.
            Assert.Null(clinic.GetErrors(nameof(Clinic.SendsMail)));
            Assert.Equal(3, clinic.GetErrors(null).Cast<string>().Count());
            Assert.Contains(nameof(Clinic.Email), changed);
            // The message holds one line per error; blank lines are not counted.
            Assert.Equal(3, clinic.GetErrorMessage().Split('\n').Count(l => l.Trim().Length > 0));
        }

        [Fact]
        public void ValidatePropertyClearsTheErrorsOfAValueThatIsNowGood()
        {
            var clinic = new Clinic { Level = 130, SendsMail = true };
            clinic.IsRequireProperties = clinic.GetIsRequiredValidations(clinic);
            clinic.Validate();

            // Each fixed property is revalidated on its own, and Level keeps its error until it is
            // checked itself.
            clinic.Name = "North";
            clinic.ValidateProperty(clinic.Name, nameof(Clinic.Name));
            clinic.Email = "desk@example.org";
            clinic.ValidateProperty(clinic.Email, nameof(Clinic.Email));

            Assert.Null(clinic.GetErrors(nameof(Clinic.Name)));
            Assert.Null(clinic.GetErrors(nameof(Clinic.Email)));
            Assert.NotNull(clinic.GetErrors(nameof(Clinic.Level)));

            clinic.Level = 40;
            clinic.ValidateProperty(clinic.Level, nameof(Clinic.Level));
            // HasErrors turns false once the last property with an error passes.
            Assert.False(clinic.HasErrors);
        }

        [Fact]
        public void ValidateWithoutRequireFlagsGathersTheAnnotationErrors()
        {
            // Null Name and out-of-range Level give two errors; SendsMail is false and no
            // IsRequire entries were loaded.
            var clinic = new Clinic { Level = 130 };

            clinic.Validate();

            Assert.Equal(new[] { "Level out of range" }, clinic.GetErrors(nameof(Clinic.Level)).Cast<string>());
            Assert.Equal(2, clinic.GetErrors(null).Cast<string>().Count());
        }

        [Fact]
        public void AnUnsetRequireFlagAsksForNothing()
        {
            var clinic = new Clinic { Name = "North", SendsMail = false };
            clinic.IsRequireProperties = clinic.GetIsRequiredValidations(clinic);

            clinic.Validate();

            // Email has a flag entry but is not required while SendsMail is false, and with Name
            // set and Level 0 in range the clinic is valid.
            Assert.False(clinic.IsRequireProperties[nameof(Clinic.Email)].IsRequire);
            Assert.True(clinic.IsValid);
        }
    }
}
