/*
 * Holds the receipt files attached to a retail claim and adds them to the claim request that the
 * shared flow base builds. Subclasses supply the treatment lines through BuildTreatmentItemsList,
 * and BuildClaimRequest passes them to BuildClaimWithReceipts, which combines them with member,
 * provider, bank and attachment data. SaveState writes the attachment list as JSON under the key
 * "Attachments". RestoreState reads it back and removes that key before the base restores the
 * rest. Initialise subscribes OnCollectionChanged to the list and OnDeactivated unsubscribes it,
 * so the two are meant to be called as a pair.
 */
namespace App.Claims;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Newtonsoft.Json;

/// <inheritdoc cref="RetailClaimWithReceiptsViewModel"/>
internal abstract class ClaimWithAttachmentsViewModel : RetailClaimFlowBase<RetailClaimRequestWithReceipts>, IAttachmentsStep, IClaimFlowStep
{
    /// <summary>
    /// Readonly and never replaced: a restore refills this same instance, so bindings and the
    /// CollectionChanged subscription made in Initialise keep pointing at the live list.
    /// </summary>
    private readonly ObservableCollection<UploadItem> attachments = new ObservableCollection<UploadItem>();

    /// <inheritdoc cref="ClaimWithAttachmentsViewModel"/>
    protected ClaimWithAttachmentsViewModel(
        System.Lazy<IUserFeedbackService> fileFactory,
        System.Lazy<IMembershipSession> navigationService,
        System.Lazy<IMembershipApi> membershipApi,
        System.Lazy<IClaimCache> connectivityService,
        System.Lazy<IClaimNavigation2> tealium,
        System.Lazy<IStatisticsService> claimApi,
        System.Lazy<IExceptionLogger> productReferenceApiManager,
        System.Lazy<IClaimQueue> context,
        System.Lazy<IExtrasUsageService> benefitsService,
        System.Lazy<IAnalyticsService> dependencyService,
        System.Lazy<IClaimFlowService> claimFlowStorage,
        System.Lazy<IPersistentQueue> userFacingError,
        System.Lazy<IJobQueueProcessor> configuration,
        System.Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> messenger)
        : base(fileFactory, navigationService, membershipApi, connectivityService, tealium, claimApi, productReferenceApiManager, context, benefitsService, dependencyService, claimFlowStorage, userFacingError, configuration, messenger)
    {
    }

    /// <summary>
    /// Gets Attachments.
    /// </summary>
    public ObservableCollection<UploadItem> Attachments => this.attachments;

    /// <inheritdoc />
    public string UploadDescription => this.CurrentModality?.UploadDescription ?? AppResources.RetailUploadDescription;

    /// <inheritdoc />
    public string[] ValidExtensions => new[] { ".jpg", ".jpeg", ".png", ".gif", ".pdf", ".bmp", ".svg" };

    /// <inheritdoc/>
    public override void Initialise()
    {
        // Subscribed before base.Initialise runs, so attachments added during base initialisation
        // already raise OnCollectionChanged.
        this.Attachments.CollectionChanged += this.OnCollectionChanged;
        base.Initialise();
    }

    /// <inheritdoc/>
    public override void RestoreState(Dictionary<string, string> state)
    {
        // Remove both reads and deletes the entry, so base.RestoreState never sees the attachments
        // key; when the key is absent the current attachments are left as they are.
        if (state.Remove(nameof(this.Attachments), out string? attachmentsState))
        {
            try
            {
                // Deserialized before Clear, so a JsonException leaves the existing attachments
                // untouched; on success the list is cleared and refilled item by item rather than
                // replaced.
                ObservableCollection<UploadItem>? restoredAttachments = JsonConvert.DeserializeObject<ObservableCollection<UploadItem>>(attachmentsState);
                this.Attachments.Clear();

                foreach (UploadItem attachment in restoredAttachments)
                {
                    this.Attachments.Add(attachment);
                }
            }
            catch (JsonException)
            {
                // We don't want to stop the user from attempting to claim again if there's deserialization issue with one of the memory state of the app.
            }
        }

        // Runs whether or not the attachments were found or parsed, so the rest of the saved claim
        // is still restored.
        base.RestoreState(state);
    }

    /// <inheritdoc />
    protected override void SaveState()
    {
        string attachmentsJson = JsonConvert.SerializeObject(this.Attachments);
        // The update delegate ignores the stored value and writes the fresh JSON, so each save
        // overwrites the previous snapshot under the key RestoreState reads.
        this.ClaimState.AddOrUpdate(nameof(this.Attachments), attachmentsJson, (key, existing) => attachmentsJson);
        base.SaveState();
    }

    /// <inheritdoc/>
    protected override void OnDeactivated()
    {
        if (this.Attachments != null)
        {
            this.Attachments.CollectionChanged -= this.OnCollectionChanged;
        }

        base.OnDeactivated();
    }

    /// <summary>
    /// Gets total size of attachments.
    /// </summary>
    /// <returns>Size of all attachments combined.</returns>
    public long GetTotalAttachmentsSize()
    {
        // An empty list gives 0; two files of 1,200,000 and 800,000 give 2,000,000.
        return this.Attachments.Sum(x => x.FileSize);
    }

    /// <inheritdoc />
    protected abstract override IList<ClaimItem4> BuildTreatmentItemsList();

    /// <inheritdoc />
    protected override RetailClaimRequestWithReceipts BuildClaimRequest()
    {
        // The subclass supplies the lines first and they are passed in, so a subclass can change
        // either the lines or the request shape by overriding one of the two methods.
        var claimItems = this.BuildTreatmentItemsList();
        return this.BuildClaimWithReceipts(claimItems);
    }

    /// <summary>
    /// Build claim with receipts.
    /// </summary>
    /// <param name="items">Claim with receipts to build.</param>
    /// <returns>Claim with receipts.</returns>
    protected virtual RetailClaimRequestWithReceipts BuildClaimWithReceipts(IList<ClaimItem4> items)
    {
        // CurrentModality, SelectedProvider and LoggedInPerson are dereferenced with the
        // null-forgiving operator, so all three must be set before a claim is built or this throws
        // NullReferenceException. PostedFiles gets a ToList copy, so later edits to Attachments do
        // not change a request that is already built.
        return new RetailClaimRequestWithReceipts
        {
            ClaimantPersonId = this.claimDataService.Value.Membership.LoggedInPersonId,
            Email = this.EmailAddress,
            ModalityId = this.CurrentModality!.ModalityId,
            ModalityTitle = this.CurrentModality.Name,
            Suffix = this.claimDataService.Value.Membership.LoggedInPerson!.Suffix,
            ProviderNumber = this.SelectedProvider!.ProviderId,
            Title = this.SelectedProvider?.ProviderName,
            ProviderAddress = this.SelectedProvider?.Address1,
            AccountInformation = new BankAccount3
            {
                Bsb = this.AccountBsb,
                AccountName = this.AccountName,
                AccountNumber = this.AccountNumber
            },
            CheckThreatMatrix = false,
            TreatmentItems = items,
            PostedFiles = this.Attachments.ToList(),
            Type = ClaimType.Extras
        };
    }
}
