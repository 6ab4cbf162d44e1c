namespace GALDALOR.Commons.ModelCore
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;
    using System.Linq;
    using System.Xml.Serialization;

    using OBBEBEX.Sigma.ModelCore;

    /// <summary>
    /// This class is the base implementation of <see cref="INotifyDataErrorInfo"/>.
    /// It is used to support validation on the underlying data model.
    /// </summary>
    public abstract class ValidatableObject : Observable, INotifyDataErrorInfo
    {
        /// <summary>
        /// Holds the errors container.
        /// </summary>
        private ErrorsContainer errorsContainer;

        /// <summary>
        /// Occurs when validation errors have changed for a property.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Internal call of <see cref="INotifyDataErrorInfo"/> interface.
        /// Gets the validation errors for a specified property or for the entire object.
        /// </summary>
        /// <param name="propertyName">The property name or null to fetch score card errors.</param>
        /// <returns>The validation errors.</returns>
        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName)
        {
            return ErrorsContainer.GetErrors(propertyName);
        }

        protected ErrorsContainer ErrorsContainer
        {
            get 
            { 
                // Created on first use and not thread-safe; two threads may each create one and
                // one container is lost.
                return errorsContainer ?? (errorsContainer = new ErrorsContainer(RaiseErrorsChanged));
            }
        }

        /// <summary>
        /// Gets an indicator for whether or not there are errors for the validatable object.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool HasErrors => ErrorsContainer.HasErrors();
        
        /// <summary>
        /// Gets the validation errors for a specified property or for the entire object.
        /// </summary>
        /// <param name="propertyName">The property name or null to fetch score card errors.</param>
        /// <returns>The validation errors.</returns>
        public IEnumerable<ErrorEntry> GetErrors(string propertyName)
        {
            return ErrorsContainer.GetErrors(propertyName);
        }

        /// <summary>
        /// Gets the validation errors for each property
        /// </summary>
        /// <returns>Lookup of property and validation error object</returns>
        public ILookup<string, ErrorEntry> GetErrors()
        {
            return ErrorsContainer.GetErrorsByProperty();
        }

        #region Path API
        #region Validation Looping Management
        /// <summary>
        /// Not reset by Validate, so nested suspend calls are not counted: one resume ends them
        /// all.
        /// </summary>
        private bool isValidationSuspended;

        /// <summary>
        /// Checks whether the command execution is suspended.
        /// </summary>
        /// <returns>True, if command execution was suspended. False, otherwise.</returns>
        public bool IsValidationSuspended()
        {
            return isValidationSuspended;
        }

        public virtual void SuspendValidation()
        {
            isValidationSuspended = true;
        }

        /// <summary>
        /// Resume the command execution.
        /// </summary>
        public virtual void ResumeValidation()
        {
            // Validation runs once after resuming, covering every change made while suspended.
            if (isValidationSuspended)
            {
                isValidationSuspended = false;
                Validate();
            }
        }
        #endregion

        /// <summary>
        /// This method validates all properties or the object.
        /// </summary>
        public void Validate()
        {
            if (IsValidationSuspended())
            {
                return;
            }

            // Only properties with at least one ValidationAttribute are checked; other properties
            // keep whatever errors they had.
            var properties = GetType().GetRuntimeProperties().Where(p => p.GetCustomAttributes<ValidationAttribute>().Any());

            foreach (var property in properties)
            {
                this.ValidateProperty(property);
            }
        }

        /// <summary>
        /// This method raises the <see croffset="ErrorsChanged" /> event when a validation error has changed.
        /// </summary>
        /// <param name="e">The <see cref="DataErrorsChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            this.ErrorsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Validates the specified property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="value">The value of the property.</param>
        protected internal void ValidateProperty(string propertyName, object value)
        {
            // Parameter Validation:(c)
            if (IsValidationSuspended())
            {
                // While suspended the stored errors are left untouched, so they may not match
                // current values.
                return;
            }

            // Parameter Validation:(a)
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // Initializes with the property and prepares the result container
            var context = new ValidationContext(this) { MemberName = propertyName };
            var validationResults = new List<ValidationResult>();
            // Validates the given value, not the current property value, so it works before the
            // new value is stored.
            Validator.TryValidateProperty(value, context, validationResults);
            this.ErrorsContainer.SetErrors(context.MemberName, validationResults);
        }
        
        /// <summary>
        /// This method validates the given property.
        /// </summary>
        /// <param name="propertyName">The property name to be validated.</param>
        protected internal void ValidateProperty(string propertyName)
        {
            // Parameter Validation:(a)
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(nameof(propertyName));
            }

            // An unknown property name gives null and then ArgumentNullException from the property
            // overload.
            this.ValidateProperty(this.GetType().GetRuntimeProperty(propertyName));
        }

        /// <summary>
        /// Called when value of a property is changed in observable. 
        /// </summary>
        /// <param name="e">The name of the changed property.</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgsEx e)
        {
            // Errors are updated before listeners hear of the change, so handlers see the new
            // error state.
            this.ValidateProperty(e.PropertyName, e.NewValue);
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// This method raises error changed event.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        protected void RaiseErrorsChanged(string propertyName)
        {
            OnErrorsChanged(new DataErrorsChangedEventArgs(propertyName));
        }
        #endregion Path API Methods

        #region Util
        /// <summary>
        /// Validates the specified property.
        /// </summary>
        /// <param name="property">The property.</param>
        private void ValidateProperty(PropertyInfo property)
        {
            // Parameter validation: (a)
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            // Validates value of the property and
            object value = property.GetValue(this, null);
            ValidateProperty(property.Name, value);
        }
        #endregion
    }
}
