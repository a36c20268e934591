/*
 * Two view model bases that share the dispose pattern and leave Dispose(bool) for derived types to
 * override. The generic base also keeps validation rules keyed by property name. A property's
 * rules run when it raises PropertyChanged, and Validate runs every key in turn. Each run raises
 * FieldValidated, which interface subscribers reach through ValidationChanged.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public abstract class ViewModelBase : MessengerViewModelBase, IDisposable
    {
        protected ViewModelBase()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            // No finalizer is declared in this class; suppressing it lets a derived type that adds
            // one skip it once Dispose has run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace App.Claims
{
    /// <summary>
    /// The other version's generic view model base, on <see cref="MessengerViewModel"/>: the type
    /// argument is the deriving view model.
    /// </summary>
    public abstract class ViewModelBase<TViewModel> : MessengerViewModel, IDisposable, IValidationSource
        where TViewModel : ViewModelBase<TViewModel>
    {
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Rules are kept in the order they were added, and several entries may share a key; all of
        /// them run together for that property.
        /// </summary>
        private readonly System.Collections.Generic.List<(string Key, Func<TViewModel, bool> Check, string Message)> validationRules = new();

        /// <summary>
        /// The other version's validation layer, as <see cref="ValidatableModel{TForm}"/> does it:
        /// each field's rules run on a change of the field and on <see cref="Validate()"/>; the
        /// result goes to this event.
        /// </summary>
        public event EventHandler<PromptEventArgs> FieldValidated;

        event EventHandler<PromptEventArgs> IValidationSource.ValidationChanged
        {
            add => this.FieldValidated += value;
            remove => this.FieldValidated -= value;
        }

        protected void AddValidationRule(System.Linq.Expressions.Expression<Func<TViewModel, object>> property, Func<TViewModel, bool> check, string message)
            => this.validationRules.Add((MemberName(property), check, message));

        protected bool RevalidateProperty(System.Linq.Expressions.Expression<Func<TViewModel, object>> property)
            => this.ValidateRules(MemberName(property), true);

        public virtual bool Validate()
        {
            bool entire = true;
            // Each property name is visited once, however many rules it has.
            foreach (var field in System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(this.validationRules, rule => rule.Key)))
            {
                // ValidateRules is called before the && so every field still runs and raises its
                // event after an earlier one has failed; showError stays false until a call
                // returns false, and is true for every field after that.
                entire = this.ValidateRules(field, !entire) && entire;
            }

            return entire;
        }

        /// <summary>
        /// The page argument is ignored and the whole form is validated, as
        /// <see cref="ValidatableModel{TForm}.Validate(int)"/> does.
        /// </summary>
        public virtual bool Validate(int page) => this.Validate();

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // A null name (all properties changed) or a property with no rules triggers no check.
            if (e.PropertyName != null && this.validationRules.Exists(rule => rule.Key == e.PropertyName))
            {
                _ = this.ValidateRules(e.PropertyName, false);
            }
        }

        private bool ValidateRules(string propertyName, bool showError)
        {
            bool entire = true;
            string message = null;
            foreach (var rule in this.validationRules)
            {
                if (rule.Key != propertyName)
                {
                    continue;
                }

                // This cast holds only when the deriving class passes itself as TViewModel;
                // otherwise it throws.
                var valid = rule.Check((TViewModel)this);
                // The first failing rule with a non-empty message supplies the text: if A fails
                // with "Required" and B fails with "Too long", the message is "Required".
                if (!valid && string.IsNullOrEmpty(message))
                {
                    message = rule.Message;
                }

                entire &= valid;
            }

            var args = new PromptEventArgs(propertyName, entire, message, !showError && !entire);
            this.FieldValidated?.Invoke(this, args);
            // IsSelected is read after the handlers have run, so a subscriber can change what the
            // caller gets back.
            return args.IsSelected;
        }

        /// <summary>
        /// Accepts x =&gt; x.Name and also x =&gt; x.Age for a value-type Age, whose body is a
        /// Convert wrapped around the member access; any other body gives null.
        /// </summary>
        private static string MemberName(System.Linq.Expressions.Expression<Func<TViewModel, object>> property)
            => ((property.Body as System.Linq.Expressions.MemberExpression)
                ?? ((property.Body as System.Linq.Expressions.UnaryExpression)?.Operand as System.Linq.Expressions.MemberExpression))?.Member.Name;

        /// <summary>
        /// Raises PropertyChanged for the property the expression names.
        /// </summary>
        protected void RaisePropertyChanged<TValue>(System.Linq.Expressions.Expression<Func<TViewModel, TValue>> property, bool broadcast = false)
        {
            // Only a body that is a member access raises anything.
            if (property.Body is System.Linq.Expressions.MemberExpression member)
            {
                this.OnPropertyChanged(member.Member.Name);
            }
        }
    }
}
