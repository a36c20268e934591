using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Base for claim wizard steps: rules registered per property name run against this instance
    /// cast to TStep, and each property's result is either raised through FieldValidated or, with
    /// no subscriber, kept in PriorState for later reading.
    /// </summary>
    public abstract class WizardStepBase<TStep> : ViewModelBase, IClaimValidation, IClaimFlowStep, IClaimNavigation where TStep : WizardStepBase<TStep>
    {
        private readonly Lazy<IAnalyticsService> analyticsService;

        /// <summary>
        /// Unlike the two services passed to the constructor, the exception logger comes from the
        /// application container when each instance is created.
        /// </summary>
        private readonly Lazy<IExceptionLogger> exceptionLogger =
            AppModule.Container.Resolve<Lazy<IExceptionLogger>>();

        /// <summary>
        /// A property may have several rules; their order sets which failure message wins in
        /// ValidateRules.
        /// </summary>
        private readonly IList<IFieldRule<TStep>> rules = new List<IFieldRule<TStep>>();

        /// <summary>
        /// Keyed by property name; each list grows by one result per validation made while
        /// FieldValidated had no subscribers.
        /// </summary>
        private readonly ConcurrentDictionary<string, IList<PromptEventArgs>> priorState =
            new ConcurrentDictionary<string, IList<PromptEventArgs>>();

        private readonly Lazy<IClaimFlowService> claimFlowService;

        private IClaimFlow claimFlow;

        private EventHandler<PromptEventArgs> fieldValidated;

        private bool hasPropertyChanged;

        private bool isDirty;

        private bool validationDisabled;

        protected WizardStepBase(Lazy<IAnalyticsService> analyticsService, Lazy<IClaimFlowService> claimFlowService)
        {
            this.analyticsService = analyticsService;
            this.claimFlowService = claimFlowService;
        }

        public IClaimFlow ClaimFlow
        {
            get
            {
                return claimFlow;
            }

            set
            {
                claimFlow = value;
                OnClaimFlowSet();
            }
        }

        /// <summary>
        /// Lock-free add and remove: if another thread swaps the delegate between the read and
        /// CompareExchange, the returned value differs from the one read and the combine or remove
        /// is retried on the newer delegate.
        /// </summary>
        public event EventHandler<PromptEventArgs> FieldValidated
        {
            add
            {
                EventHandler<PromptEventArgs> original;
                EventHandler<PromptEventArgs> current = fieldValidated;
                do
                {
                    original = current;
                    current = Interlocked.CompareExchange(
                        ref fieldValidated,
                        (EventHandler<PromptEventArgs>)Delegate.Combine(original, value),
                        current);
                }
                while (current != original);
            }

            remove
            {
                EventHandler<PromptEventArgs> original;
                EventHandler<PromptEventArgs> current = fieldValidated;
                do
                {
                    original = current;
                    current = Interlocked.CompareExchange(
                        ref fieldValidated,
                        (EventHandler<PromptEventArgs>)Delegate.Remove(original, value),
                        current);
                }
                while (current != original);
            }
        }

        private bool HasPropertyChanged
        {
            get
            {
                return hasPropertyChanged;
            }

            set
            {
                hasPropertyChanged = value;
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later changes and can clear it.
        /// </summary>
        public IDictionary<string, IList<PromptEventArgs>> PriorState => priorState;

        public bool IsDirty
        {
            get
            {
                return isDirty;
            }

            set
            {
                isDirty = value;
            }
        }

        protected bool ValidationDisabled
        {
            get
            {
                return validationDisabled;
            }

            set
            {
                validationDisabled = value;
            }
        }

        /// <summary>
        /// Runs synchronously and returns a completed task; when validation is disabled it reports
        /// success without touching PriorState or IsDirty.
        /// </summary>
        public virtual Task<bool> ValidateAsync()
        {
            if (ValidationDisabled)
            {
                return Task.FromResult(true);
            }

            try
            {
                bool allValid = true;
                ClearValidationPriorState();
                // Each distinct property is validated once; notify is false until some property
                // has failed, then true. With A failing and B failing, A gets notify false and B
                // gets notify true.
                foreach (string property in rules
                    .Select(rule => rule.Property)
                    .Distinct()
                    .ToList())
                {
                    bool isValid = ValidateRules(property, !allValid);
                    // Every property is still validated after a failure; the loop only
                    // accumulates, using the IsSelected value ValidateRules returns.
                    allValid &= isValid;
                }

                return Task.FromResult(allValid);
            }
            finally
            {
                // IsDirty is reset even if a rule path throws.
                IsDirty = false;
            }
        }

        public void ClearValidationPriorState()
        {
            priorState.Clear();
        }

        public virtual async Task GoToPreviousStepAsync()
        {
            await claimFlowService.Value.PreviousStepAsync();
        }

        /// <summary>
        /// Moves forward only when ValidateAsync yields true; on failure it stays on this step
        /// without further action.
        /// </summary>
        public virtual async Task GoToNextStepAsync()
        {
            if (await ValidateAsync())
            {
                await claimFlowService.Value.NextStepAsync();
            }
        }

        public async Task CancelClaimAsync()
        {
            await claimFlowService.Value.CancelAsync();
        }

        /// <summary>
        /// The changed property is revalidated with notify false after the base handler runs; a
        /// null PropertyName, which can signal several properties at once, skips validation.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            HasPropertyChanged = true;
            base.OnPropertyChanged(e);
            if (e.PropertyName != null)
            {
                ValidateField(e.PropertyName, false);
            }
        }

        protected virtual void OnClaimFlowSet()
        {
        }

        /// <summary>
        /// If the expression is not a member access, GetPropertyName returns null and the rule is
        /// registered under a null property name.
        /// </summary>
        protected void AddValidationRule(
            Expression<Func<TStep, object>> property,
            Func<TStep, bool> method,
            string message
        )
        {
            var rule = new ValidationRule<TStep>(GetPropertyName(property), method, message);
            RegisterRule(rule);
        }

        protected void RegisterRule(IFieldRule<TStep> rule)
        {
            rules.Add(rule);
        }

        /// <summary>
        /// Rules are dropped before base disposal so no rule runs during or after it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            rules.Clear();
            base.Dispose(disposing);
        }

        protected bool ValidateProperty(Expression<Func<TStep, object>> property)
        {
            return ValidatePropertyWithNotify(property, true);
        }

        protected bool ValidatePropertyWithNotify(Expression<Func<TStep, object>> property, bool notify)
        {
            string propertyName = GetPropertyName(property);
            return ValidateField(propertyName, notify);
        }

        /// <summary>
        /// Clearing the stored results first means PriorState for this property holds only results
        /// from this validation onward.
        /// </summary>
        private bool ValidateField(string propertyName, bool notify)
        {
            RemovePriorState(propertyName);
            return ValidateRules(propertyName, notify);
        }

        protected void LogValidationEvent(string eventName, ICollection<KeyValuePair<string, string>> properties = null)
        {
            analyticsService.Value.LogEvent(eventName, properties);
        }

        /// <summary>
        /// Handles x =&gt; x.Name directly, and x =&gt; x.Count where a value-type member is boxed
        /// to object, which wraps the member access in a Convert UnaryExpression; anything else
        /// gives null.
        /// </summary>
        private static string GetPropertyName(Expression<Func<TStep, object>> property)
        {
            var member = property.Body as MemberExpression;
            if (member != null)
            {
                return member.Member.Name;
            }

            var unary = property.Body as UnaryExpression;
            if (unary != null)
            {
                member = unary.Operand as MemberExpression;
            }

            if (member == null)
            {
                return null;
            }

            return member.Member.Name;
        }

        private bool ValidateRules(string propertyName, bool notify)
        {
            if (ValidationDisabled)
            {
                return true;
            }

            bool ruleResult;
            var isValid = true;
            string message = null;
            // The matching rules are copied to a list first, so a rule registered while these run
            // does not disturb the enumeration.
            foreach (IFieldRule<TStep> rule in
                     rules.Where(rule => rule.Property == propertyName).ToList())
            {
                try
                {
                    // The cast goes through object because a base-class reference cannot convert
                    // straight to the type parameter; the constraint makes this instance a TStep.
                    TStep step = (TStep)(object)this;
                    ruleResult = rule.Method(step);
                    // All matching rules run even after one fails.
                    isValid &= ruleResult;
                    // The message kept is the first non-empty one from a failing rule, in
                    // registration order.
                    if (!ruleResult && string.IsNullOrEmpty(message))
                    {
                        message = rule.Message;
                    }
                }
                catch (Exception ex)
                {
                    // A throwing rule is logged and skipped; it leaves isValid unchanged, so it
                    // counts as passing.
                    exceptionLogger.Value.LogHandledException(ex);
                }
            }

            // The last flag is set only for a failure reported with notify false, as from
            // OnPropertyChanged or the first failing property in ValidateAsync.
            var result = new PromptEventArgs(propertyName, isValid, message, !notify && !isValid);
            if (fieldValidated != null)
            {
                fieldValidated(this, result);
            }
            else
            {
                // With no subscriber the result is stored so it can be read from PriorState.
                AddPriorState(propertyName, result);
            }

            // The returned value is the args' IsSelected, not isValid itself.
            return result.IsSelected;
        }

        private void AddPriorState(string propertyName, PromptEventArgs result)
        {
            // A new key starts a one-item list; an existing key has the result appended, and a
            // null list is replaced first.
            priorState.AddOrUpdate(
                propertyName,
                new List<PromptEventArgs>()
                {
                    result,
                },
                (key, existing) =>
                {
                    if (existing == null)
                    {
                        existing = new List<PromptEventArgs>();
                    }

                    existing.Add(result);
                    return existing;
                });
        }

        private void RemovePriorState(string propertyName)
        {
            // A property with no stored results is a no-op.
            _ = priorState.Remove(propertyName, out _);
        }
    }

    /// <summary>
    /// Immutable holder pairing a property name with its check and failure message.
    /// </summary>
    internal sealed class ValidationRule<TViewModel> : IFieldRule<TViewModel> where TViewModel : MessengerViewModelBase
    {
        private readonly string property;

        private readonly Func<TViewModel, bool> method;

        private readonly string message;

        public ValidationRule(string property, Func<TViewModel, bool> method, string message)
        {
            this.property = property;
            this.method = method;
            this.message = message;
        }

        public string Property => property;

        public Func<TViewModel, bool> Method => method;

        public string Message => message;
    }
}
