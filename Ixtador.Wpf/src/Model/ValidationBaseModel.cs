/*
 * Implements INotifyDataErrorInfo by keeping a map from property name to error messages. The map
 * is filled from data-annotation results and from IsRequireAttribute rules keyed by property name.
 * ValidateProperty rechecks one property and replaces its entry. Validate checks the whole object,
 * clears every entry, then runs ValidateProperty for each require rule. Each change to the map
 * goes through OnErrorsChanged, which raises ErrorsChanged and a HasErrors notification.
 * GetIsRequiredValidations builds a require map from a target's attributes, ready to assign to
 * IsRequireProperties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Ixtador.Wpf.Model
{
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    using Ixtador.Wpf.Attributes;

    public class ValidationBaseModel : BaseModel, INotifyDataErrorInfo
    {
        private Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

        /// <summary>
        /// Error Changed event.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Serializes ValidateProperty and Validate. Validate calls ValidateProperty while holding
        /// this lock, which works because Monitor locks are reentrant on the same thread.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Maps a property name to its require rule. A null map means no require checks are made.
        /// </summary>
        private Dictionary<string, IsRequireAttribute> isRequireProperties;

        [Display(AutoGenerateField = false)]
        [XmlIgnore]
        public Dictionary<string, IsRequireAttribute> IsRequireProperties
        {
            get
            {
                return this.isRequireProperties;
            }
            set
            {
                // This is a reference comparison, so assigning the same dictionary instance raises
                // nothing.
                if (this.isRequireProperties == value)
                {
                    return;
                }

                this.isRequireProperties = value;
                this.RaisePropertyChanged(nameof(IsRequireProperties));
            }
        }

        /// <summary>
        /// Returns true if model has no validation errors.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool IsValid => !this.HasErrors;

        /// <summary>
        /// Returns true if model has validation errors present.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool HasErrors => errors.Any(propErrors => propErrors.Value != null && propErrors.Value.Count > 0);

        /// <summary>
        /// Returns the error message with a concatenation of all errors.
        /// </summary>
        /// <returns></returns>
        public string GetErrorMessage()
        {
            StringBuilder message = new StringBuilder();
            foreach (var error in errors)
            {
                foreach (var item in error.Value)
                {
                    // A null message becomes an empty line, and every message ends with
                    // Environment.NewLine. For example, errors "A" and "B" give "A", newline, "B",
                    // newline.
                    message.AppendLine(item ?? "");
                }
            }

            return message.ToString();
        }

        /// <summary>
        /// Error Changed handler
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public IEnumerable GetErrors(string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                // Returns a copy of the list, so callers cannot alter the stored messages. Returns
                // null when the property has none.
                if (errors.ContainsKey(propertyName) && errors[propertyName] != null && errors[propertyName].Count > 0)
                    return errors[propertyName].ToList();
                else
                    return null;
            }
            else
            {
                // An empty or null name asks for the whole object's errors, flattened from every
                // list.
                return errors.SelectMany(err => err.Value.ToList());
            }
        }

        /// <summary>
        /// Raises event when Errors collection changes.
        /// </summary>
        /// <param name="propertyName"></param>
        public void OnErrorsChanged(string propertyName)
        {
            // Only HasErrors is raised here, so bindings to that property update each time a
            // property's errors change.
            this.ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            this.RaisePropertyChanged(nameof(HasErrors));
        }

        /// <summary>
        /// Property level validation logic.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        public void ValidateProperty(object value, [CallerMemberName] string propertyName = null)
        {
            lock(this._lock)
            {
                // With MemberName set, TryValidateProperty finds the attributes of that property
                // and checks the passed value against them, not the property's current value.
                var validationContext = new ValidationContext(this, null, null);
                validationContext.MemberName = propertyName;
                var validationResults = new List<ValidationResult>();

                // Validate the value
                Validator.TryValidateProperty(value, validationContext, validationResults);

                // require validate
                if (this.IsRequireProperties?.Count > 0 && this.IsRequireProperties.ContainsKey(propertyName))
                {
                    var requireAttr = this.IsRequireProperties[propertyName];
                    if (requireAttr.IsRequire)
                    {
                        // The value goes through string interpolation, so null and "" count as
                        // missing. Values such as 0 or false render as "0" and "False" and pass.
                        if (value == null || string.IsNullOrEmpty($"{value}"))
                        {
                            // The result names TargetProperty, so the error is filed under that
                            // key, which need not equal propertyName.
                            validationResults.Add(new ValidationResult(requireAttr.ErrorMessage, new List<string> { requireAttr.TargetProperty }));
                        }
                    }
                }

                // The old entry is removed and announced before new results are added, so a
                // property that now passes shows no error.
                if (errors.ContainsKey(propertyName))
                    errors.Remove(propertyName);

                OnErrorsChanged(propertyName);

                // Add errors to the error collection
                HandleValidationResults(validationResults);
            }
        }

        /// <summary>
        /// Standard annotation validation logic
        /// </summary>
        public void Validate()
        {
            lock(this._lock)
            {
                var validationContext = new ValidationContext(this, null, null);
                var validationResults = new List<ValidationResult>();

                // Passing true checks every validation attribute, not only Required.
                Validator.TryValidateObject(this, validationContext, validationResults, true);

                // The keys are copied before clearing, so each property that had errors still gets
                // ErrorsChanged and its error display clears.
                var propertyNames = errors.Keys.ToList();
                errors.Clear();
                propertyNames.ForEach(pn => OnErrorsChanged(pn));

                HandleValidationResults(validationResults);
            
                // A model whose IsRequireProperties was never set has no require checks. Each key
                // must name a public property on this type, since GetProperty is called with it directly.
                foreach (var requireAttr in this.IsRequireProperties ?? new Dictionary<string, IsRequireAttribute>())
                {
                    // Reads the current value by reflection and reruns the property check. This
                    // also rechecks that property's annotation attributes and replaces the entry
                    // HandleValidationResults just added for it.
                    this.ValidateProperty(this.GetType().GetProperty(requireAttr.Key).GetValue(this), requireAttr.Key);
                }
            }
        }



        /// <summary>
        /// Adds ValidationResults to the Errors collection.
        /// </summary>
        /// <param name="validationResults"></param>
        private void HandleValidationResults(List<ValidationResult> validationResults)
        {
            //Groups the errors by Property Name
            var resultsByPropNames = from res in validationResults
                                     from mname in res.MemberNames
                                     group res by mname into g
                                     select g;

            //Adds the Errors to the Dictionary
            foreach (var prop in resultsByPropNames)
            {
                // Collects every result that names this member. A result naming two members is
                // listed under both.
                var messages = prop.Select(r => r.ErrorMessage).ToList();
                // Dictionary.Add throws ArgumentException if the key already has an entry, so the
                // key must have been removed or cleared first.
                errors.Add(prop.Key, messages);
                OnErrorsChanged(prop.Key);
            }
        }


        /// <summary>
        /// For each public settable property of target that carries IsRequireAttribute, the
        /// property's own value becomes the attribute's IsRequire flag. The entry is keyed by the
        /// attribute's TargetProperty.
        /// </summary>
        public Dictionary<string, IsRequireAttribute> GetIsRequiredValidations(object target)
        {
            var dic = new Dictionary<string, IsRequireAttribute>();
            foreach (var propInfo in target.GetType().GetProperties())
            {
                if (propInfo.SetMethod == null)
                {
                    continue;
                }
                if (!propInfo.GetCustomAttributes().OfType<IsRequireAttribute>().Any())
                {
                    continue;
                }

                foreach (var attr in propInfo.GetCustomAttributes().OfType<IsRequireAttribute>())
                {
                    // The attribute instance is changed in place. The decorated property must hold
                    // a bool, or this unboxing cast throws InvalidCastException.
                    attr.IsRequire = (bool)propInfo.GetValue(target);
                    // Add throws if two attributes name the same TargetProperty.
                    dic.Add(attr.TargetProperty, attr);
                }
            }

            return dic;
        }
    }

    
}
