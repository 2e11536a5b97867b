/*
 * Base for view models that revalidate themselves on every real change. A property setter calls
 * SetPropertyAndValidateAllProperties, which stores the value through ObservableObject.Set and
 * then runs the subclass's ValidateAllProperties. Subclasses report changed errors through
 * OnErrorsChanged, which raises ErrorsChanged only when it has subscribers.
 */
using GalaSoft.MvvmLight;
using System;
using System.ComponentModel;

namespace Common
{
    /// <summary>
    /// Changes from ObservableObject:
    /// Adds an ErrorsChanged event and SetPropertyAndValidateAllProperties, which sets a property and, if its value changed, invokes ValidateAllProperties.
    /// </summary>
    public abstract class ValidatableBindableBase : ObservableObject
    {
        #region Fields
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual bool SetPropertyAndValidateAllProperties<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberNameAttribute] string propertyName = null)
        {
            // Set returns false when the new value equals the old one, so assigning an unchanged
            // value skips validation.
            bool changedOldValueToNewValue = Set(ref storage, value, propertyName);
            if (changedOldValueToNewValue) {
                this.ValidateAllProperties();
            }
            return changedOldValueToNewValue;
        }

        protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            ErrorsChanged?.Invoke(this, e);
        }

        public abstract void ValidateAllProperties();
        #endregion
    }
}
