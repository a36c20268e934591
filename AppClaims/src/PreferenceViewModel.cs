/*
 * Backs a card-preference screen with two commands that the view binds to. SetPreferenceCommand
 * stores the chosen preference through the digital card service, logs an analytics event, and then
 * runs the change's own callback on the main thread. CloseCommand clears the stored preference by
 * passing null, logs the same event name with a fixed value, and then either runs the caller's
 * callback or navigates back. Each service sits behind Lazy, so it is only resolved the first time
 * a command body reads its Value.
 */
using CommunityToolkit.Mvvm.Input;

namespace App.Claims {
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    
    
    public sealed class PreferenceViewModel : ViewModelBase {
        
        public const string PreferenceCategory = "dc.preference";

        /// <summary>
        /// Each of these Lazy dependencies is resolved on first use of Value, not when the view
        /// model is constructed.
        /// </summary>
        private readonly global::System.Lazy<INavigationService> navigationService;

        private readonly global::System.Lazy<IAnalyticsService> analyticsService;

        private readonly global::System.Lazy<IExceptionLogger> exceptionLogger;

        private readonly global::System.Lazy<IDigitalCardService> digitalCardService;

        private readonly global::System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// This backing field stays null until the CloseCommand getter first runs. After that,
        /// every read returns the same command instance.
        /// </summary>
        private global::CommunityToolkit.Mvvm.Input.RelayCommand<global::System.Action> closeCommand;

        private global::CommunityToolkit.Mvvm.Input.RelayCommand<CardPreferenceChange> setPreferenceCommand;

        public PreferenceViewModel(global::System.Lazy<INavigationService> navigationService, global::System.Lazy<IAnalyticsService> analyticsService, global::System.Lazy<IExceptionLogger> exceptionLogger, global::System.Lazy<IDigitalCardService> digitalCardService, global::System.Lazy<IMainThreadDispatcher> mainThreadDispatcher) {
            this.navigationService = navigationService;
            this.analyticsService = analyticsService;
            this.exceptionLogger = exceptionLogger;
            this.digitalCardService = digitalCardService;
            this.mainThreadDispatcher = mainThreadDispatcher;
        }
        
        public global::CommunityToolkit.Mvvm.Input.RelayCommand<global::System.Action> CloseCommand {
            get {
                global::CommunityToolkit.Mvvm.Input.RelayCommand<global::System.Action> command = this.closeCommand;
                if (command == null) {
                    // The command is built once and cached, so bindings that read the property
                    // repeatedly share a single RelayCommand.
                    command = this.closeCommand = new global::CommunityToolkit.Mvvm.Input.RelayCommand<global::System.Action>(new global::System.Action<global::System.Action>(this.Close));
                }
                return command;
            }
        }
        
        public global::CommunityToolkit.Mvvm.Input.RelayCommand<CardPreferenceChange> SetPreferenceCommand {
            get {
                global::CommunityToolkit.Mvvm.Input.RelayCommand<CardPreferenceChange> command = this.setPreferenceCommand;
                if (command == null) {
                    command = this.setPreferenceCommand = new global::CommunityToolkit.Mvvm.Input.RelayCommand<CardPreferenceChange>(new global::System.Action<CardPreferenceChange>(this.OnSetPreference));
                }
                return command;
            }
        }
        
        private async global::System.Threading.Tasks.Task SetPreferenceAsync(CardPreferenceChange preferenceChange) {
            try {
                try {
                    // The chosen preference is wrapped as a non-null value. The analytics call
                    // below runs only if this await completes without throwing.
                    await this.digitalCardService.Value.SetCardPreferenceAsync(new global::System.Nullable<CardPreference>(preferenceChange.Preference));
                    this.analyticsService.Value.LogEvent(StringTable.Text255, new global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<string, string>>() {
                        new global::System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text019, preferenceChange.ToString())
                    }, false, false, null);
                } catch (global::System.Exception exception) {
                    // The exception is logged and not rethrown, so a failed save ends here and
                    // does not reach the command.
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
                }
            } finally {
                // This runs on success and on failure alike, so the change's OnSuccessAction
                // always reaches the main thread once the attempt ends.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(preferenceChange.OnSuccessAction);
            }
        }
        
        private async global::System.Threading.Tasks.Task SaveAndExit(global::System.Action onSuccess) {
            // Passing default(CardPreference?) sends null, which is how closing differs from
            // choosing a preference.
            await this.digitalCardService.Value.SetCardPreferenceAsync(default(global::System.Nullable<CardPreference>));
            this.analyticsService.Value.LogEvent(StringTable.Text255, new global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<string, string>>() {
                new global::System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text019, StringTable3.Get(47473))
            }, false, false, null);
            // A null callback falls back to navigating back. A non-null callback replaces
            // navigation entirely. It is invoked directly, not through the main-thread dispatcher.
            if (onSuccess == null) {
                this.navigationService.Value.GoBack();
                return;
            }
            onSuccess.Invoke();
        }
        
        /// <summary>
        /// This is async void because RelayCommand takes a plain Action. Unlike SetPreferenceAsync,
        /// SaveAndExit catches nothing, so a failed clear is logged here and navigation is
        /// skipped.
        /// </summary>
        private async void Close(global::System.Action onClose) {
            try {
                await this.SaveAndExit(onClose);
            } catch (global::System.Exception exception) {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }
        }
        
        /// <summary>
        /// Unlike Close, this method has no try block. Failures of the set call are already caught
        /// and logged inside SetPreferenceAsync.
        /// </summary>
        private async void OnSetPreference(CardPreferenceChange preference) {
            await this.SetPreferenceAsync(preference);
        }
    }
}
