namespace App.Claims
{
    using System;

    /// <summary>
    /// Validation rule for a view model field.
    /// </summary>
    /// <typeparam name="TViewModel">View model type.</typeparam>
    public interface IFieldRule<in TViewModel>
        where TViewModel : MessengerViewModelBase
    {
        /// <summary>
        /// Gets the property name.
        /// </summary>
        string Property { get; }

        /// <summary>
        /// Gets the validation method.
        /// </summary>
        Func<TViewModel, bool> Method { get; }

        /// <summary>
        /// Gets the validation message.
        /// </summary>
        string Message { get; }
    }
}
