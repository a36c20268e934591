/*
 * Models a yes/no choice for other communication topics and saves it through the contact details
 * service. A save builds a one-entry request from Title and Id, submits it, logs a switched-on or
 * switched-off analytics event, then handles failure. API errors show a connection-error dialog
 * and are swallowed, while any other exception is rethrown once the event is logged. Equality and
 * hashing cover IsEnabled, Title, Description and Id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Refit;

namespace App.Claims
{
    public sealed class OtherTopicsPreference : ChoicePreference<bool>,
                                                IEquatable<OtherTopicsPreference>
    {
        public const string SettingName = "settings.commspref.other";

        private bool isEnabled;
        private readonly Lazy<IContactDetails> preferenceCentreService;
        private readonly Lazy<IExtendedDialogService> alertsService;
        private readonly Lazy<IAnalyticsTracker> analyticsManager;
        private readonly Lazy<IMainThreadDispatcher> settingComponentService;

        public OtherTopicsPreference(
            Lazy<IContactDetails> preferenceCentreService,
            Lazy<IExtendedDialogService> alertsService,
            Lazy<IAnalyticsTracker> analyticsManager,
            Lazy<IMainThreadDispatcher> settingComponentService)
        {
            this.preferenceCentreService = preferenceCentreService;
            this.alertsService = alertsService;
            this.analyticsManager = analyticsManager;
            this.settingComponentService = settingComponentService;

            // Starts enabled; the setter is private and nothing in this class changes it
            // afterwards.
            IsEnabled = true;
        }

        public bool IsEnabled
        {
            get => this.isEnabled;
            private set => SetProperty(ref this.isEnabled, value);
        }

        public override string Category => AppResources.CommPrefOtherTopicsHeader;

        public override bool[] AvailableValues
        {
            // A new two-element array is built on every read, so no caller can alter a shared
            // copy; true is listed first.
            get => new[] { true, false };
        }

        public override string GetValueLabel(bool value)
        {
            return value ? AppResources.Yes : AppResources.No;
        }

        protected override async Task SaveValueAsync(bool value)
        {
            var userContactPreference = new CommunicationPreferences()
            {
                ServiceCommunications = new ServiceCommunicationPreferences()
                {
                    ServiceSettings = new List<ServiceSetting>
                        {
                            new ServiceSetting
                            {
                                // The preference's Title is sent as the setting name and its Id as
                                // the setting type.
                                SettingName = this.Title,
                                OptIn = value,
                                SettingType = this.Id
                            }
                        }
                },
            };

            var isSaveSuccess = true;
            Exception exception = null;

            try
            {
                await this.preferenceCentreService.Value.SubmitCommsPrefAsync(userContactPreference);
            }
            catch (ApiException)
            {
                // API failures are not rethrown; the flag only triggers the connection-error
                // dialog below.
                isSaveSuccess = false;
            }
            catch (Exception ex)
            {
                // Any other exception is held so analytics can still be logged before it
                // propagates.
                exception = ex;
            }

            // Logged whatever the save outcome, so the event records the chosen value rather than
            // a confirmed save.
            this.LogAnalyticsOnSave(value);

            if (!isSaveSuccess)
            {
                await this.alertsService.Value.ShowMessage(
                    AppResources.ConnectionErrorDescription,
                    AppResources.ConnectionErrorTitle,
                    AppResources.OkButton);
            }

            if (exception != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace instead
                // of starting a new one here.
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        private void LogAnalyticsOnSave(bool value)
        {
            // Title is passed through PhoneFormatter.FormatForAnalytics and sent as the event's
            // single topic property.
            var topic = PhoneFormatter.FormatForAnalytics(this.Title);

            this.analyticsManager.Value.LogEvent(
                value ? AnalyticsEvents.TopicSwitchedOn : AnalyticsEvents.TopicSwitchedOff,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.TopicProperty, topic),
                });
        }

        public bool Equals(OtherTopicsPreference other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return this.IsEnabled == other.IsEnabled && this.Title == other.Title && this.Description == other.Description && this.Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            // Requires exactly the same runtime type before comparing fields; a null argument
            // gives false through the null-conditional.
            return obj?.GetType() == GetType() && Equals((OtherTopicsPreference)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same four members that Equals compares, so equal instances always produce
            // equal hash codes.
            return HashCode.Combine(this.IsEnabled, this.Title, this.Description, this.Id);
        }
    }
}
