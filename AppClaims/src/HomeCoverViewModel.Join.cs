/*
 * Joins the names that HomeCoverViewModel's members call to the members that do the work. Most are
 * one-line forwards; the message handlers take the messenger's recipient and message, and four
 * methods start async state machine structs by hand. The overlap is wide: five names reach
 * LoadHomeItemsAsync and four reach LoadMembershipAsync.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// The members the pieces of <see cref="HomeCoverViewModel"/> call under other names than the
    /// ones they are written with, joined to the readable member that does the work, and the
    /// starts of its async state machines (the pieces hold their bodies).
    /// </summary>
    public partial class HomeCoverViewModel
    {
        /// <summary>
        /// True while a rebuild of the home list holds <see cref="refreshLock"/>.
        /// </summary>
        private bool IsRefreshing => refreshLock.CurrentCount == 0;

        /// <summary>
        /// The other home screens load the cover and the home list through these.
        /// </summary>
        public Task LoadCoverAsync() => LoadMembershipAsync();

        /// <summary>
        /// Both load entry points start the load and hand back its task without awaiting it, so a
        /// failure reaches callers when they await.
        /// </summary>
        public Task LoadHomeAsync() => LoadHomeItemsAsync();

        // Messages registered by RegisterMessages2.
        private void OnItemTappedAsync(object recipient, RefreshRequestedMessage message) => HandleRefreshRequestedMessage(message);

        private void OnSessionEnded(object recipient, MembershipChangedMessage2 message) => HandleMembershipChangedMessage(message);

        private void OnViewDisappearingAsync(object recipient, AuthorityChangedMessage message) => ReloadCover();

        /// <summary>
        /// These handlers are async void: the messenger cannot await them, and an exception from
        /// the load goes to the synchronization context rather than back to the sender.
        /// </summary>
        private async void OnShareRequested(object recipient, PaymentUpdatedMessage message) => await LoadMembershipAsync();

        private async void OnNavigating(object recipient, RawMessage message) => await LoadHomeItemsAsync();

        private void OnViewAppearingAsync(object recipient, ChatMessage message) => LoadMessagingToggle();

        // Commands.
        private void ReloadItems() => ShowMainPageForm();

        /// <summary>
        /// Starts the sign-out confirmation without returning its task, so the command finishes
        /// before the user answers.
        /// </summary>
        private async void OnSuspended() => await ConfirmSignOutAsync();

        /// <summary>
        /// The answer of the sign-out confirmation: a confirmed sign-out logs out.
        /// </summary>
        private async void SetBusy(bool confirmed)
        {
            // A declined confirmation does nothing.
            if (confirmed)
            {
                await LogOutAsync();
            }
        }

        /// <summary>
        /// Starts the state machine by hand: a fresh void builder, the view model as Controller,
        /// State -1 to mark it not yet run, and Start to run its first step on the calling thread
        /// up to its first await.
        /// </summary>
        private void PublishUpdatesAsync()
        {
            var stateMachine = default(PublishUpdatesStateMachine);
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Controller = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        /// <summary>
        /// Runs on PropertyChanged events: the sender goes in as Input, and the method returns once
        /// the machine first yields while the rest of the work goes on by itself.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var stateMachine = default(ReorderItemStateMachine);
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Controller = this;
            stateMachine.Input = sender;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        /// <summary>
        /// Same start as the void ones but with a task builder; the returned Task completes or
        /// faults with the machine, so callers can await it.
        /// </summary>
        private Task AddItemAsync(HomeScreenItem holder)
        {
            var stateMachine = default(RemoveIfPresentStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Controller = this;
            stateMachine.Holder = holder;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Same task-builder start with no input; the returned task follows the machine to its end.
        /// </summary>
        private Task PauseAsync()
        {
            var stateMachine = default(AddActionsStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Controller = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// An item is shown unless it was put away recently (a stored date, see
        /// <see cref="CheckRecentDateAsync"/>).
        /// </summary>
        private async Task<bool> IsItemEnabledAsync(HomeScreenItem holder) => !await CheckRecentDateAsync(holder);

        /// <summary>
        /// Property changes of an item run through the same task as AddItemAsync.
        /// </summary>
        private Task HandleHomeScreenItemPropertyChangedAsync(HomeScreenItem item) => AddItemAsync(item);

        private Task ApplyTimestampAsync(DateTime refreshDate) => ScheduleCoverStartedNotificationAsync(refreshDate);

        private Task ProcessRequestAsync(SortOrder2 request) => FetchDigitalCardProductSheet(request);

        private Task HandleSelectionAsync(DigitalCard3 card) => SetDigitalCardAsync(card);

        private Task RetryAsync() => RefreshCardAsync();

        private Task ExecuteAsync(bool openCard) => SetUpDigitalCardAsync(openCard);

        private Task<bool> CanNavigateAsync() => IsCardFeatureOnAsync();

        private Task CloseAsync() => StopLocationAsync();

        private Task ResumeAsync() => StartLocationAsync();

        private Task SaveStateAsync() => LoadHomeItemsAsync();

        /// <summary>
        /// Passes true, so this path reloads the cover period with a forced refresh, while
        /// SetLoadingAsync passes along its caller's choice.
        /// </summary>
        private Task SaveStateAsync2() => LoadCoverPeriodAsync(true);

        private Task WaitForReadyAsync() => CheckDigitalCardAsync();

        private Task RefreshAsync() => LoadMembershipAsync();

        private Task LoadItemsAsync() => LoadHomeItemsAsync();

        private Task ReloadPregnantMembershipAsync() => LoadMembershipAsync();

        private Task EvaluateHomeScreenSectionStatus(Bravavel.Mobile.MyBravavel.Core.Model.HomeScreenItemType itemType) => LoadHomeItemsAsync();

        private Task SetLoadingAsync(bool forceRefresh) => LoadCoverPeriodAsync(forceRefresh);

        /// <summary>
        /// Asks coverTiming's Value to refresh the current membership.
        /// </summary>
        private Task RefreshMembershipAsync() => coverTiming.Value.RefreshCurrentMembershipAsync();

        private Task OpenOptionsAsync() => InitializeChat();

        private Task<bool> HasPendingChangesAsync() => HasPaymentAccessAsync();

        // ProcessUrlAsync's routes.
        private Task<bool> IsItemAvailableAsync(string path) => HandleCaseMamanagementLinkNavigation(path);

        private Task<bool> CanNavigateAsync(string path) => HandlePaymentLinkNavigation(path);

        /// <summary>
        /// Passes the refresh flag and link parameters unchanged to the chat handler.
        /// </summary>
        private Task<bool> TrackAsync(bool refresh, System.Collections.Generic.IDictionary<string, string> parameters) => HandleChatNavigation(refresh, parameters);

        partial struct PublishUpdatesStateMachine
        {
            /// <summary>
            /// -1 marks a machine that has not started yet.
            /// </summary>
            public int State;

            /// <summary>
            /// A void builder has no task to hand back; it reports completion and exceptions to the
            /// synchronization context.
            /// </summary>
            public AsyncVoidMethodBuilder Builder;

            /// <summary>
            /// The view model whose members the machine's steps use.
            /// </summary>
            public HomeCoverViewModel Controller;

            /// <summary>
            /// Keeps the pending awaiter in a field while the machine is suspended, so it is still
            /// there when the next step resumes.
            /// </summary>
            private TaskAwaiter awaiter;
        }
    }
}
