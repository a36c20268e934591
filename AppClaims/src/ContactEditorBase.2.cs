/*
 * Base view model for editing one contact: InitData loads the person id, contact and position, and
 * two commands start save and delete work on a thread-pool task. Save runs Validate, returns early
 * when nothing changed and the contact is verified, then calls CheckDuplicateAsync,
 * DoPreSaveCheckAsync and the subclass's OnSaveAsync while the wait indicator shows. Delete only
 * checks CanDelete before calling OnDeleteAsync. Subclasses do the API work and can use
 * ProcessContactResponseAsync, CompleteSaveAsync and CompleteDeleteAsync to dismiss the indicator,
 * show messages, run the after hooks and invoke the callback passed to the command.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Self-referencing constraint: TViewModel must be the concrete subclass itself, so
    /// ViewModelBase is typed to the derived editor, and TContact fixes which contact details type
    /// this editor holds.
    /// </summary>
    public abstract class ContactEditorBase<TViewModel, TContact> : ViewModelBase<TViewModel> where TViewModel : ContactEditorBase<TViewModel, TContact> where TContact : ContactDetailsBase
    {
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private const string SaveResponseErrorMessage = "Error occurred during save response from api";
        private long personId;
        private bool isUnverified;
        /// <summary>
        /// Position decides editability and deletability: Option3 makes the editor read-only, and
        /// the default value blocks delete.
        /// </summary>
        private PaymentMode contactPosition;
        private readonly Lazy<ILoggingService> logger;
        private readonly RelayCommand<Action> deleteCommand;
        private readonly RelayCommand<Action> saveCommand;
        private readonly Lazy<IContactApi> contactApi;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<MembershipService> membershipService;
        private TContact contact;

        /// <summary>
        /// When false and the contact is verified, save skips every check and the API and only
        /// invokes the callback.
        /// </summary>
        public abstract bool IsDirty { get; }

        protected abstract System.Threading.Tasks.Task OnSaveAsync(Action afterSaveAction);

        protected abstract System.Threading.Tasks.Task OnAfterSaveAsync();

        protected abstract System.Threading.Tasks.Task OnAfterDeleteAsync();

        protected abstract System.Threading.Tasks.Task OnDeleteAsync(Action afterDeleteAction);

        /// <summary>
        /// Returning false stops the save with no message from this class; any feedback must come
        /// from the override.
        /// </summary>
        protected abstract System.Threading.Tasks.Task<bool> CheckDuplicateAsync();

        private Lazy<ILoggingService> Logger => logger;

        protected ContactEditorBase(
            Lazy<IContactApi> contactApi,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<ILoggingService> logger,
            Lazy<MembershipService> membershipService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.contactApi = contactApi;
            this.dialogService = dialogService;
            this.logger = logger;
            this.membershipService = membershipService;
            // No canExecute delegate is given, so both commands report as always executable; the
            // guards are inside ExecuteDelete and ExecuteSave.
            deleteCommand = new RelayCommand<Action>(ExecuteDelete);
            saveCommand = new RelayCommand<Action>(ExecuteSave);
        }

        public RelayCommand<Action> DeleteCommand => deleteCommand;

        public RelayCommand<Action> SaveCommand => saveCommand;

        public bool IsEditable => ContactPosition != PaymentMode.Option3;

        /// <summary>
        /// ExecuteDelete checks this before doing anything, so an override changes when delete is
        /// allowed, not only what the UI shows.
        /// </summary>
        public virtual bool CanDelete => Contact != null && ContactPosition != default(PaymentMode);

        public PaymentMode ContactPosition
        {
            get => contactPosition;
            private set => SetProperty(ref contactPosition, value, ResourceStrings.GetString(8689));
        }

        protected long PersonId
        {
            get => personId;
            set => SetProperty(ref personId, value, ResourceStrings.GetString(8711));
        }

        protected Lazy<IContactApi> ContactApi => contactApi;

        protected Lazy<IExtendedDialogService> WaitIndicator => dialogService;

        protected Lazy<MembershipService> Repository => membershipService;

        protected TContact Contact
        {
            get => contact;
            // Private setter: only InitData and ProcessContactResponseAsync replace the current
            // contact.
            private set => contact = value;
        }

        private bool IsUnverified
        {
            set => SetProperty(ref isUnverified, value, ResourceStrings.GetString(8720));
        }

        public virtual void InitData(ContactNavigationState<TContact> formData)
        {
            PersonId = formData.PersonId;
            Contact = formData.Contact;
            ContactPosition = formData.ContactPosition;
            // A null contact gives false, so only an existing contact that is not verified counts
            // as unverified.
            IsUnverified = Contact != null && !Contact.IsVerified;
        }

        /// <summary>
        /// The default check passes; an override returns false to end the save silently after the
        /// duplicate check.
        /// </summary>
        protected virtual Task<bool> DoPreSaveCheckAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Dismisses the wait indicator first, then returns false with a message for a null
        /// response (also logged as a handled exception) or an Error status; on success the contact
        /// gets the response's id and becomes the current Contact.
        /// </summary>
        protected async Task<bool> ProcessContactResponseAsync(TContact contact, ContactResponse response)
        {
            await WaitIndicator.Value.DismissWaitAsync();

            if (response == null)
            {
                await WaitIndicator.Value.ShowMessage(AppResources.SomethingWentWrongDescription, AppResources.SomethingWentWrongTitle, AppResources.OkButton);
                await Logger.Value.LogHandledExceptionAsync(new Exception(ResourceStrings.GetString(8103)));
                return false;
            }

            if (response.Status == ContactResponseStatus.Error)
            {
                await WaitIndicator.Value.ShowMessage(AppResources.ContactDetailsErrorDescription, AppResources.ContactDetailsErrorTitle, AppResources.OkButton);
                return false;
            }

            if (contact != null)
            {
                // Example: a response with ContactId 42 sets contact.ContactId to 42 before it is
                // stored.
                contact.ContactId = response.ContactId;
            }

            // Runs even when the contact argument is null, which clears the current Contact.
            Contact = contact;
            return true;
        }

        /// <summary>
        /// Despite the parameter name, this runs the delete hook; the address message appears only
        /// for a non-blank address, and the callback runs after OnAfterDeleteAsync finishes.
        /// </summary>
        protected async System.Threading.Tasks.Task CompleteDeleteAsync(Action afterSaveAction, string address = null)
        {
            await WaitIndicator.Value.DismissWaitAsync();

            if (!string.IsNullOrWhiteSpace(address))
            {
                await WaitIndicator.Value.ShowMessage(string.Format(AppResources.AddressUpdatedDescription, address), AppResources.AddressUpdatedTitle, AppResources.OkButton);
            }

            await OnAfterDeleteAsync();
            afterSaveAction?.Invoke();
        }

        /// <summary>
        /// Same order as the delete path: dismiss, optional address message, OnAfterSaveAsync, then
        /// the callback.
        /// </summary>
        protected async System.Threading.Tasks.Task CompleteSaveAsync(Action afterSaveAction, string address = null)
        {
            await WaitIndicator.Value.DismissWaitAsync();

            if (!string.IsNullOrWhiteSpace(address))
            {
                await WaitIndicator.Value.ShowMessage(string.Format(AppResources.AddressUpdatedDescription, address), AppResources.AddressUpdatedTitle, AppResources.OkButton);
            }
            await OnAfterSaveAsync();
            afterSaveAction?.Invoke();
        }

        private void ExecuteSave(Action afterSaveAction)
        {
            if (!Validate())
            {
                return;
            }

            // An unverified contact is saved even when unchanged, as is the case of a null
            // contact.
            if (!IsDirty && Contact != null && Contact.IsVerified)
            {
                afterSaveAction?.Invoke();
                return;
            }

            // The command returns at once; duplicate check, pre-save check and save all finish
            // later on a thread-pool thread.
            Task.Run(async () =>
            {
                bool isValid = await CheckDuplicateAsync();

                if (isValid)
                {
                    var isPassed = await DoPreSaveCheckAsync();

                    if (isPassed)
                    {
                        var isSuccessful = false;
                        // Any exception from showing the indicator or from OnSaveAsync is
                        // swallowed and becomes the connection-error message; a failure reported
                        // by ProcessContactResponseAsync does not throw, so it shows only its own
                        // message.
                        try
                        {
                            await WaitIndicator.Value.ShowWaitAsync();
                            await OnSaveAsync(afterSaveAction);
                            isSuccessful = true;
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Runs whether or not saving threw, so the indicator is never left up
                            // by a failed save.
                            await WaitIndicator.Value.DismissWaitAsync();
                        }
                        if (!isSuccessful)
                        {
                            await WaitIndicator.Value.ShowMessage(AppResources.ConnectionErrorDescription, AppResources.ConnectionErrorTitle, AppResources.OkButton);
                        }
                    }
                }
            });
        }

        private void ExecuteDelete(Action afterDeleteAction)
        {
            // Stops silently when there is no contact or no position set.
            if (!CanDelete)
            {
                return;
            }

            Task.Run(async () =>
            {
                // Same pattern as save: exceptions become a connection-error message after the
                // indicator is dismissed.
                var isSuccessful = false;
                try
                {
                    await WaitIndicator.Value.ShowWaitAsync();
                    await OnDeleteAsync(afterDeleteAction);
                    isSuccessful = true;
                }
                catch (Exception)
                {
                }
                finally
                {
                    await WaitIndicator.Value.DismissWaitAsync();
                }

                if (!isSuccessful)
                {
                    await WaitIndicator.Value.ShowMessage(AppResources.ConnectionErrorDescription, AppResources.ConnectionErrorTitle, AppResources.OkButton);
                }
            });
        }
    }
}
