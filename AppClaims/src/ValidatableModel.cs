namespace App.Claims
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Form model base class that offers some helpers to track, flag and indicate UI errors for submitted fields.
    /// </summary>
    /// <typeparam name="TForm">The form type.</typeparam>
    public abstract class ValidatableModel<TForm> : ViewModelBase, IValidationSource
        where TForm : ValidatableModel<TForm>
    {
        /// <summary>
        /// A field was validated event.
        /// </summary>
        public event EventHandler<PromptEventArgs>? ValidationChanged;

        /// <summary>
        /// Gets the validation rules.
        /// </summary>
        /// <value>
        /// The validation rules.
        /// </value>
        private readonly IList<ItemFilter<TForm>> rules = new List<ItemFilter<TForm>>();

        /// <summary>
        /// Gets the prior validation states.
        /// </summary>
        /// <value>
        /// The prior validation states.
        /// </value>
        private readonly ConcurrentDictionary<string, IList<PromptEventArgs>> priorStates = new ConcurrentDictionary<string, IList<PromptEventArgs>>();

        /// <summary>
        /// Gets or sets a value indicating whether this instance has UI data of concern.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has unsaved user data; otherwise, <c>false</c>.
        /// </value>
        public virtual bool HasData { get; internal set; }

        /// <summary>
        /// Gets the prior validation states.
        /// </summary>
        /// <value>
        /// The prior validation states.
        /// </value>
        public IDictionary<string, IList<PromptEventArgs>> PriorState => priorStates;

        /// <summary>
        /// Gets how many validation rules in this model.
        /// </summary>
        /// <value>
        /// The validation rules count.
        /// </value>
        protected int ErrorCount => rules.Count;

        /// <summary>
        /// Resets the prior validation states.
        /// </summary>
        public void ClearPriorState()
        {
            priorStates.Clear();
        }

        /// <summary>
        /// Validates all fields.
        /// </summary>
        /// <returns><c>true</c> when all check are valid, <c>false</c> otherwise.</returns>
        public virtual bool Validate()
        {
            bool entire = true;
            // Prior states are cleared first so the stored results describe only this pass.
            this.ClearPriorState();

            // Each field is validated once even when several rules share its key, because rules
            // are grouped by Distinct on the key.
            foreach (var field in this.rules.Select(rule => rule.Key).Distinct())
            {
                // showError is passed as !entire, so fields after the first failing one are
                // validated with showError true, while the first failure and all earlier fields
                // use false.
                var fieldIsValid = this.ValidateRules(field, !entire);
                entire = entire && fieldIsValid;
            }

            return entire;
        }

        /// <summary>
        /// Validates all fields.
        /// </summary>
        /// <param name="showErrorAbove">The maximum acceptable show error wins.</param>
        /// <returns>
        ///   <c>true</c> when all check are valid, <c>false</c> otherwise.
        /// </returns>
        public virtual bool Validate(int showErrorAbove)
        {
            // The showErrorAbove argument is ignored and the full validation runs.
            return Validate();
        }

        /// <summary>
        /// When a property changes, it validates the field.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        [SuppressMessage(
            "Design",
            "CA1031:Do not catch general exception types",
            Justification = "No event listeners; internal only.")]
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Any property change, including one with a null name, marks the form as holding data.
            this.HasData = true;
            base.OnPropertyChanged(e);

            if (e.PropertyName != null)
            {
                // Validation on change is called with showError false; the result is discarded and
                // only recorded or reported.
                _ = this.ValidateField(e.PropertyName, false);
            }
        }

        /// <summary>
        /// Adds the validation rule.
        /// </summary>
        /// <param name="property">The expression to the property, usually a lambda of <c>w => w.someField</c>.</param>
        /// <param name="check">The validation rules.</param>
        /// <param name="message">The message for UI indication.</param>
        protected void AddRule(Expression<Func<TForm, object?>> property, Func<TForm, bool> check, string message)
        {
            ItemFilter<TForm> rule = new ItemFilter<TForm>(ValidatableModel<TForm>.GetMemberName(property), check, message);
            this.rules.Add(rule);
        }

        /// <summary>
        /// Clears the validation rules.
        /// </summary>
        protected void ClearRules()
        {
            rules.Clear();
        }

        /// <summary>
        /// Validates the field.
        /// </summary>
        /// <param name="property">The expression to the property, usually a lambda of <c>w => w.someField</c>.</param>
        /// <returns><c>true</c> if the fields passes validation checks, otherwise <c>false</c>.</returns>
        protected bool ValidateProperty(Expression<Func<TForm, object?>> property)
        {
            return ValidateProperty(property, true);
        }

        /// <summary>
        /// Validates the field.
        /// </summary>
        /// <param name="propertyName">Property Name.</param>
        /// <returns> Field valid status. </returns>
        protected bool ValidateFieldName(string propertyName)
        {
            return this.ValidateField(propertyName, true);
        }

        /// <summary>
        /// Validates the field.
        /// </summary>
        /// <param name="property">The expression to the property, usually a lambda of <c>w => w.someField</c>.</param>
        /// <param name="showError">Whether error should be indicated.</param>
        /// <returns><c>true</c> if the fields passes validation checks, otherwise <c>false</c>.</returns>
        protected bool ValidateProperty(Expression<Func<TForm, object?>> property, bool showError)
        {
            var propertyName = ValidatableModel<TForm>.GetMemberName(property);
            // Removing the field's earlier results first keeps only this check in the stored
            // state, since SetPriorState appends rather than replaces.
            this.RemovePriorState(propertyName);
            return this.ValidateRules(propertyName, showError);
        }

        /// <summary>
        /// Validates the field.
        /// </summary>
        /// <param name="propertyName">The field name.</param>
        /// <param name="showError">Whether error should be indicated.</param>
        /// <returns><c>true</c> if the fields passes validation checks, otherwise <c>false</c>.</returns>
        protected virtual bool ValidateField(string propertyName, bool showError)
        {
            return ValidateRules(propertyName, showError);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///   <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Rules are cleared before the base disposal so no validation runs against a disposed
            // form.
            this.rules.Clear();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the name of the member from the expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>The member name.</returns>
        [return: MaybeNull]
        private static string GetMemberName(Expression<Func<TForm, object?>> expression)
        {
            // A property of value type in an object-returning lambda is wrapped in a Convert node,
            // so the member is looked for inside the unary expression as well.
            var body = expression.Body as MemberExpression;

            if (body == null)
            {
                var ubody = expression.Body as UnaryExpression;
                if (ubody != null)
                {
                    body = ubody.Operand as MemberExpression;
                }
            }

            if (body == null)
            {
                // An expression that is not a plain member access yields null, and a rule added
                // with it matches only a null key.
                return null;
            }

            return body.Member.Name;
        }

        /// <summary>
        /// Validates the field.
        /// </summary>
        /// <param name="propertyName">The field name.</param>
        /// <param name="showError">Whether error should be indicated.</param>
        /// <returns><c>true</c> if the fields passes validation checks, otherwise <c>false</c>.</returns>
        private bool ValidateRules(string propertyName, bool showError)
        {
            bool entire = true;
            string message = null;
            // TForm is constrained to this base type, so the cast succeeds when the class is used
            // as its own TForm.
            var form = this as TForm;
            // A field with no rules counts as valid with a null message.
            var classifications = this.rules.Where(rule => rule.Key == propertyName);

            // Every rule runs even after a failure, but only the first failing rule's label
            // becomes the message.
            foreach (var classification in classifications)
            {
                var valid = classification.Predicate(form);
                if (!valid)
                {
                    if (string.IsNullOrEmpty(message))
                    {
                        message = classification.Label;
                    }
                }

                entire &= valid;
            }

            // The last argument is true only when the field failed and showError is false.
            var forSend = new PromptEventArgs(propertyName, entire, message, !showError && entire == false);
            // Results are either sent to listeners or stored, never both, so PriorState stays
            // empty while anything is subscribed.
            if (this.ValidationChanged != null)
            {
                this.ValidationChanged(this, forSend);
            }
            else
            {
                this.SetPriorState(propertyName, forSend);
            }

            // The return value is IsSelected on the event arguments rather than entire itself.
            return forSend.IsSelected;
        }

        /// <summary>
        /// Sets the status.
        /// </summary>
        /// <param name="propertyName">The field name.</param>
        /// <param name="state">The validation state.</param>
        private void SetPriorState(string propertyName, PromptEventArgs state)
        {
            // A new field starts a one-item list; an existing field gets this result appended, so
            // repeated changes build a history until the state is removed or cleared.
            priorStates.AddOrUpdate(
                propertyName,
                new List<PromptEventArgs> { state },
                (name, list) =>
                    {
                        if (list == null)
                        {
                            list = new List<PromptEventArgs>();
                        }

                        list.Add(state);
                        return list;
                    });
        }

        /// <summary>
        /// Removes the prior validation state.
        /// </summary>
        /// <param name="propertyName">The field name.</param>
        private void RemovePriorState(string propertyName)
        {
            _ = priorStates.TryRemove(propertyName, out _);
        }
    }
}
