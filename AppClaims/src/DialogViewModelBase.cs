/*
 * Base for dialog view models that keeps at most one technical-issues dialog open at a time and
 * sends analytics events carrying one error detail. Both services are wrapped in Lazy, so each is
 * resolved only on its first use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public abstract class DialogViewModelBase<TModel> : ValidatableModel<TModel>
        where TModel : ValidatableModel<TModel>
    {
        readonly Lazy<IAnalyticsService> analyticsService;
        protected readonly Lazy<IUserFeedbackService> DialogService;
        bool isTechnicalIssuesDialogShowing;
        bool isFromOneOffScreen;
        protected DialogViewModelBase(Lazy<IUserFeedbackService> userFeedbackService, Lazy<IAnalyticsService> analytics)
        {
            DialogService = userFeedbackService;
            analyticsService = analytics;
        }

        public bool IsFromOneOffScreen
        {
            get => isFromOneOffScreen;
            set => SetProperty(ref isFromOneOffScreen, value, StringTable3.Get(23792));
        }

        public abstract bool HasDataChanged();

        protected async Task ShowTechnicalIssuesAsync()
        {
            if (isTechnicalIssuesDialogShowing)
            {
                return;
            }

            // The flag is set before the await and cleared only by the callback handed to the
            // dialog service, so calls made while the dialog is open return at once.
            isTechnicalIssuesDialogShowing = true;
            await DialogService.Value.ShowTechnicalIssuesDialogAsync(() => isTechnicalIssuesDialogShowing = false);
        }

        protected void LogIssue(string eventName, string errorDetail)
        {
            // A missing event name or detail drops the event without logging anything.
            if (string.IsNullOrEmpty(eventName) || string.IsNullOrEmpty(errorDetail))
            {
                return;
            }

            analyticsService.Value.LogEvent(eventName, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text014, errorDetail) });
        }
    }
}
