/*
 * Lets the member remove an alternate address, while saving and duplicate checks throw instead of
 * running. Deleting first removes the stored contact through the contact API when it has an id. It
 * then passes the caller's action to RunAfterDeleteAsync and records an event. Any failure in
 * these steps goes to the exception logger.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// Edits the member's alternate address.
    /// </summary>
    public sealed class AlternateAddressEditor : AddressEditViewModel
    {
        public const string AlternateAddressSettingName = "settings.address.alternate";

        private readonly Lazy<IPersonContactInfo> _personContactInfo;

        private readonly Lazy<IExceptionLogger> _exceptionLogger;

        public AlternateAddressEditor(Lazy<IContactApi> contactApi, Lazy<IPersonContactInfo> personContactInfo, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IExceptionLogger> exceptionLogger, Lazy<IMembershipSession> membershipSession, Lazy<IAnalyticsService> analyticsService, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(contactApi, userFeedbackService, exceptionLogger, membershipSession, analyticsService, mainThreadDispatcher)
        {
            _personContactInfo = personContactInfo;
            // The same logger is also handed to the base constructor; this copy serves the catch
            // block in OnDeleteAsync.
            _exceptionLogger = exceptionLogger;
        }

        protected override Task OnSaveAsync(Action action)
        {
            // Every save through this editor fails with NotSupportedException.
            throw new NotSupportedException("Use the standard contact address service");
        }

        protected override Task OnAfterSaveAsync()
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        protected override async Task OnAfterDeleteAsync()
        {
            // Clears the person's SMS-type contact info once a delete has run.
            await _personContactInfo.Value.DeleteAsync(ContactType.Sms);
        }

        /// <inheritdoc/>
        protected override Task<bool> CheckDuplicateAsync()
        {
            throw new NotImplementedException("No specific implementation for medical benefits contact");
        }

        protected override async Task OnDeleteAsync(Action action)
        {
            // Exceptions from the delete, the follow-up step or event logging are logged and
            // swallowed, so the returned task still completes normally.
            try
            {
                // Remove the saved contact record, if there is one
                var contact = Contact;
                // A contact without a ContactId was never stored remotely, so the API call is
                // skipped but the follow-up steps still run.
                if (contact != null && contact.ContactId.HasValue)
                {
                    await ContactApi.Value.DeleteContactAsync(Contact.ContactId.Value, CancellationToken.None);
                }

                await RunAfterDeleteAsync(action, null);

                LogSaveEvent();
            }
            catch (Exception exception)
            {
                // Report exception
                await _exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }
        }
    }
}
