using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.GarvaRel.Core.Constants;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents the editor of a single treatment item of a claim.
    /// </summary>
    public sealed class TreatmentItemEditor : TreatmentItemEditor2<ToothItemRecord>
    {
        private const string SuffixValue = "s";
        private static readonly int[] ValidToothNumbers = new int[]
        {
            11, 12, 13, 14, 15, 16, 17, 18,
            41, 42, 43, 44, 45, 46, 47, 48,
            21, 22, 23, 24, 25, 26, 27, 28,
            31, 32, 33, 34, 35, 36, 37, 38,
            51, 52, 53, 54, 55,
            81, 82, 83, 84, 85,
            61, 62, 63, 64, 65,
            71, 72, 73, 74, 75
        };

        private readonly Lazy<IUserFeedbackService> userDialogService;
        private readonly Lazy<IConfigurationService> configurationAppService;
        private readonly List<ClaimItemMessage> claimItemMessageList = new List<ClaimItemMessage>();
        private string toothId;
        private string claimItemMessage;
        private TreatmentItem2 treatmentItem;
        private int? maxItemsToAdd;
        private readonly SearchViewModel viewModelTreatmentItem;
        private IOrthodonticClaimStep parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreatmentItemEditor"/> class.
        /// </summary>
        /// <param name="membershipSession">The membership session.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="analyticsService">The analytics service.</param>
        /// <param name="userDialogService">The user Dialog service.</param>
        /// <param name="configurationAppService">Configuration service.</param>
        /// <param name="parent">Parent viewModel.</param>
        public TreatmentItemEditor(
            Lazy<IMembershipSession> membershipSession,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IUserFeedbackService> userDialogService,
            Lazy<IConfigurationService> configurationAppService,
            IOrthodonticClaimStep parent)
            : base(membershipSession, analyticsService, userDialogService)
        {
            this.userDialogService = userDialogService;
            this.configurationAppService = configurationAppService;
            this.Parent = parent;
            this.viewModelTreatmentItem = new SearchViewModel(mainThreadDispatcher);
        }

        /// <summary>
        /// Gets a value if the list of treatment items has loaded.
        /// </summary>
        public bool IsLoadedTreatmentItemsList => this.TreatmentItemViewModel.Data.Any();

        /// <summary>
        /// Gets the viewModelTreatmentItem.
        /// </summary>
        public SearchViewModel TreatmentItemViewModel => this.viewModelTreatmentItem;

        /// <summary>
        /// Gets or sets the tooth parent.
        /// </summary>
        public IOrthodonticClaimStep Parent
        {
            get => this.parent;
            set => this.parent = value;
        }

        /// <summary>
        /// Gets or sets the treatment item.
        /// </summary>
        public TreatmentItem2 TreatmentItem
        {
            get => this.treatmentItem;
            set
            {
                // The message is only refreshed when the selection actually changes. Setting the
                // same item again keeps any message loaded from the record.
                if (this.SetProperty(ref this.treatmentItem, value))
                {
                    this.UpdateClaimItemMessage(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the tooth id.
        /// </summary>
        public string ToothId
        {
            get
            {
                return this.toothId;
            }

            set
            {
                this.SetProperty(ref this.toothId, value);
            }
        }

        /// <summary>
        /// Gets the claim item message.
        /// </summary>
        public string ClaimItemMessage
        {
            get
            {
                return this.claimItemMessage;
            }

            private set
            {
                this.SetProperty(ref this.claimItemMessage, value);
            }
        }

        /// <summary>
        /// Initializes the data in the viewmodel to the bound view
        /// </summary>
        protected override void AddChildValidationRules()
        {
            // The treatment item must have been selected
            this.AddRule(vm => (vm as TreatmentItemEditor).TreatmentItem, vm => (vm as TreatmentItemEditor).TreatmentItem != null, AppResources.ClaimScreenAddTreatmentListItemNotSelectedError);

            // The tooth id should be valid format
            this.AddRule(vm => (vm as TreatmentItemEditor).ToothId, this.ValidateToothId, AppResources.InvalidToothIdError);
        }

        /// <summary>
        /// Edits the given item.
        /// </summary>
        /// <param name="insuredMembers">The insured members.</param>
        /// <param name="item">Item to be edited.</param>
        public override void EditItem(HealthProvider insuredMembers, ToothItemRecord item)
        {
            base.EditItem(insuredMembers, item);
            // The item is set before the message is copied, so the stored message overrides the
            // one looked up from the item's code.
            this.TreatmentItem = item.Item;
            this.ToothId = item.ToothId;
            this.ClaimItemMessage = item.ItemMessage;
        }

        /// <summary>
        /// Add a new item to the list.
        /// </summary>
        /// <param name="insuredMembers">The insured members.</param>
        /// <param name="personId">Person Id of the selected member.</param>
        /// <param name="treatmentDate">Date of the treatment.</param>
        public override void AddItem(HealthProvider insuredMembers, long? personId, DateTime? treatmentDate)
        {
            base.AddItem(insuredMembers, personId, treatmentDate);
            // Setting a null item clears the message through the setter. The explicit clear below
            // also covers the case where the item was already null.
            this.TreatmentItem = null;
            this.ToothId = string.Empty;
            this.ClaimItemMessage = string.Empty;
        }

        /// <summary>
        /// Creates a copy of the current treatmentModel.
        /// </summary>
        /// <param name="treatmentItem">Treatment model to be copied</param>
        /// <returns>New Treatment model</returns>
        public override ToothItemRecord CreateCopy(ToothItemRecord treatmentItem)
        {
            // A shallow copy: Item and Member are shared with the source record, not cloned.
            return new ToothItemRecord
            {
                Qty = treatmentItem.Qty,
                Cost = treatmentItem.Cost,
                Item = treatmentItem.Item,
                Member = treatmentItem.Member,
                ToothId = treatmentItem.ToothId,
                InArrears = treatmentItem.InArrears,
                ItemMessage = treatmentItem.ItemMessage,
                DateOfTreatment = treatmentItem.DateOfTreatment
            };
        }

        /// <summary>
        /// Loads the claim item messages from JSON.
        /// </summary>
        /// <param name="json">Json representation of the claim item messages list.</param>
        public void LoadClaimItemMessages(string json)
        {
            // The list is cleared first, so empty or malformed JSON leaves no messages rather than
            // keeping the previous ones. A parse error is swallowed and messages are simply not
            // shown.
            this.claimItemMessageList.Clear();
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                var parsedItems = JsonConvert.DeserializeObject<List<ClaimItemMessage>>(json);

                if (parsedItems != null)
                {
                    this.claimItemMessageList.AddRange(parsedItems);
                }
            }
            catch (JsonException)
            {
            }
        }

        /// <summary>
        /// Returns whether the current instance has changed from the item being edited.
        /// </summary>
        /// <returns>True if the values have changed false otherwise</returns>
        protected override bool HasItemChanged()
        {
            // The member check fails when the edited record has no member, so such a record always
            // reports a change. Qty, InArrears and the message are not compared.
            return this.currentItem != null
                && (this.currentItem.Item != this.treatmentItem
                    || this.currentItem.Cost != this.TreatmentCost
                    || this.currentItem.DateOfTreatment != this.TreatmentDate
                    || !(this.currentItem.Member != null && this.currentItem.Member.Equals(this.TreatmentMember))
                    || this.currentItem.ToothId != this.ToothId);
        }

        /// <summary>
        /// Create new treatment model.
        /// </summary>
        /// <returns>Returns new treatment model.</returns>
        protected override ToothItemRecord CreateNewItem()
        {
            return new ToothItemRecord()
            {
                DateOfTreatment = this.TreatmentDate,
                ItemMessage = this.ClaimItemMessage,
                Member = this.TreatmentMember,
                Item = this.TreatmentItem,
                Cost = this.TreatmentCost,
                Qty = 1,
                ToothId = this.ToothId
            };
        }

        /// <summary>
        /// Updates the the selected treatment model.
        /// </summary>
        /// <param name="selectedTreatment">Selected treatment model.</param>
        /// <returns>True if any treatment item properties values changed otherwise false.</returns>
        protected override bool UpdateItem(ToothItemRecord selectedTreatment)
        {
            // The change test must run before the fields are copied, since afterwards the record
            // would always equal the editor.
            bool hasItemChanged = this.HasItemChanged();
            selectedTreatment.Cost = this.TreatmentCost;
            selectedTreatment.Item = this.TreatmentItem;
            selectedTreatment.DateOfTreatment = this.TreatmentDate;
            selectedTreatment.Member = this.TreatmentMember;
            selectedTreatment.ToothId = this.ToothId;
            selectedTreatment.ItemMessage = this.ClaimItemMessage;

            return hasItemChanged;
        }

        /// <summary>
        /// Add the item.
        /// </summary>
        /// <param name="action"> Action to be performed on successfull add.</param>
        protected override async Task AddItemAsync(Action action)
        {
            // Validation runs first so the orthodontic and limit checks, which may show dialogs,
            // only run for a complete line.
            if (this.Validate() && await this.CheckSelectedTreatmentIsOrthodonticAndCanBeAddedToClaim(isUpdate: false))
            {
                await base.AddItemAsync(action);
            }
        }

        /// <summary>
        /// Update the item.
        /// </summary>
        /// <param name="action"> Action to be performed on successfull update.</param>
        protected override async Task UpdateItemAsync(Action action)
        {
            if (this.Validate() && await this.CheckSelectedTreatmentIsOrthodonticAndCanBeAddedToClaim(isUpdate: true))
            {
                await base.UpdateItemAsync(action);
            }
        }

        /// <summary>
        /// Validates the tooth id of the given editor.
        /// </summary>
        /// <param name="viewModel">Editor to be validated.</param>
        /// <returns>True if the tooth id is empty or a valid tooth number.</returns>
        private bool ValidateToothId(TreatmentItemEditor2<ToothItemRecord> viewModel)
        {
            var editor = viewModel as TreatmentItemEditor;
            // The rule is shared through the base editor type, so any other editor instance fails
            // this rule.
            if (editor == null)
            {
                return false;
            }

            // An empty tooth id passes, because not every treatment item is tied to a tooth.
            if (string.IsNullOrEmpty(editor.ToothId))
            {
                return true;
            }

            if (editor.ToothId.Length > 3)
            {
                return false;
            }

            var toothValue = editor.ToothId.ToLower();
            // A tooth number may carry one trailing suffix from the string table. It is removed
            // before parsing, and the length limit of three covers the suffix, so two digits and a
            // one-character suffix fit.
            if (toothValue.ToLower().EndsWith(StringTable3.GetString(48634)))
            {
                // The cut is made at the first occurrence of the suffix text, not the last, so a
                // suffix that also appears earlier leaves fewer digits to parse.
                toothValue = toothValue.Substring(0, toothValue.IndexOf(StringTable3.GetString(48634), StringComparison.CurrentCultureIgnoreCase));
            }

            // Only the numbers in the permanent and deciduous tables are accepted. Leading signs
            // or spaces that int.TryParse allows still have to land on a listed number.
            return int.TryParse(toothValue, out var toothNumber) && ValidToothNumbers.Contains(toothNumber);
        }

        /// <summary>
        /// Updates the claim item message for the selected treatment item.
        /// </summary>
        /// <param name="item">Selected treatment item.</param>
        private void UpdateClaimItemMessage(TreatmentItem2 item)
        {
            if (item == null)
            {
                this.ClaimItemMessage = string.Empty;
                return;
            }

            // Characters from the string table are stripped from the procedure code before
            // matching, because the stored message lists hold the plain item numbers. A null code
            // matches no entry.
            var procedureCode = item.ProcedureCode?.Replace(StringTable3.GetString(48632), string.Empty);
            // The first stored message that lists the code wins, so a code found in several
            // entries only shows the earlier one.
            var message = this.claimItemMessageList.FirstOrDefault(itemMessage => itemMessage.ClaimItemNumbers.Any(number => number != null && number.Equals(procedureCode)));
            this.ClaimItemMessage = message == null ? string.Empty : message.Message;
        }

        /// <summary>
        /// Checks the treatment procedure code against the item codes saved for orthodontic treatment.
        /// It will show a message if an orthodontic item is selected while orthodontic items of another member are on the claim.
        /// It also checks the maximum number of treatment items per claim, which is one less when orthodontic treatment is involved.
        /// </summary>
        /// <param name="isUpdate">True if user is updating an existing item, false if adding.</param>
        /// <returns>True if the checks passes.</returns>
        private async Task<bool> CheckSelectedTreatmentIsOrthodonticAndCanBeAddedToClaim(bool isUpdate)
        {
            // With no item or no procedure code the check fails silently. The validation rules are
            // expected to have reported the missing item already.
            if (this.TreatmentItem == null || string.IsNullOrEmpty(this.TreatmentItem.ProcedureCode))
            {
                return false;
            }

            var orthoCodes = await this.Parent.GetOrthodonticItemCodesAsync();
            // The code is compared as an integer with the orthodontic list, so a procedure code
            // that is not purely numeric fails the whole add or update without showing a message.
            if (!int.TryParse(this.TreatmentItem.ProcedureCode, out var treatmentCodeToAdd))
            {
                return false;
            }

            // validate the treatment code against the list orthodontic procedure codes.
            if (orthoCodes.Contains(treatmentCodeToAdd))
            {
                // orthodontic items on the claim must belong to the selected member.
                var orthodonticItemsOnTheClaim = this.Parent.TreatmentList.Where(treatment => int.TryParse(treatment.Item.ProcedureCode, out var code) && orthoCodes.Contains(code));
                // Grouping by person means the first group's key is the owner of the orthodontic
                // items already on the claim. No group means there are none yet, so any member may
                // add one.
                var orthodonticGroupedCodes = orthodonticItemsOnTheClaim.GroupBy(item => item.Member.PersonId).ToList();
                if (orthodonticGroupedCodes.FirstOrDefault() != null)
                {
                    var selectedPersonId = this.TreatmentMember.PersonId;
                    var existingItem = orthodonticGroupedCodes.FirstOrDefault();
                    var existingPersonId = existingItem == null ? default(long?) : existingItem.Key;

                    // Comparing nullable ids, so a member with no person id is treated as a
                    // different person from an owner who has one.
                    if (selectedPersonId != existingPersonId)
                    {
                        await this.userDialogService.Value.ShowMessage(
                            string.Format(AppResources.OrthodonticClaimItemNumberValidationError, string.Join(Constants.ConfigurationListDelimiter, orthoCodes)),
                            AppResources.ClaimScreenClaimItemCannotAddedTitle,
                            AppResources.Close,
                            null);
                        return false;
                    }
                }
            }

            // check max items to add.
            if (this.maxItemsToAdd == null)
            {
                this.maxItemsToAdd = await this.configurationAppService.Value.GetIntAsync(ConfigurationKeys.MaxTreatmentItemsCount);
            }

            // The configured limit is read once and cached. If it comes back null, the next check
            // asks the configuration service again, and 20 is used meanwhile.
            var maxItemValue = this.maxItemsToAdd ?? 20;

            // check whether orthodontic treatment is involved.
            var treatmentListAlreadyHasOrtho = this.Parent.TreatmentList.Any(treatment => int.TryParse(treatment.Item.ProcedureCode, out var code) && (orthoCodes.Contains(code) || orthoCodes.Contains(treatmentCodeToAdd)));

            // with orthodontic treatment, the maximum number of items is one less.
            var canAddItem = treatmentListAlreadyHasOrtho
                ? (isUpdate ? this.Parent.TreatmentList.Count() <= maxItemValue - 1 : this.Parent.TreatmentList.Count() < maxItemValue - 1)
                : (isUpdate ? this.Parent.TreatmentList.Count() <= maxItemValue : this.Parent.TreatmentList.Count() < maxItemValue);
            if (!canAddItem)
            {
                await this.userDialogService.Value.ShowMessage(
                   AppResources.ClaimTreatmentItemsMaxReachedMessage,
                   AppResources.ClaimTreatmentItemsMaxReachedTitle,
                   AppResources.Close,
                   null);
            }

            return canAddItem;
        }
    }
}
