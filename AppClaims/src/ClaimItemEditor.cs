/*
 * Edits one billable claim line. The user types an item code, which is trimmed and looked up
 * through the claim API on a background task, and the match is written to ClaimItem on the main
 * thread and revalidated. Each changed text cancels the previous lookup's token, so an older reply
 * is dropped instead of overwriting a newer one. EditItem and AddItem seed or clear the editor's
 * fields. CreateNewItem, UpdateItem and HasItemChanged map those fields to and from a
 * BillableItem.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
	internal sealed partial class ClaimItemEditor : TreatmentItemEditor2<BillableItem>
	{
		public ClaimItemEditor(Lazy<IMembershipSession> membershipService, Lazy<IAnalyticsService> analyticsTracker, Lazy<IUserFeedbackService> dialogService, Lazy<IClaimApi> claimApi, Lazy<IMainThreadDispatcher> mainThreadDispatcher, Lazy<ILoggingService> loggingService) : base(membershipService, analyticsTracker, dialogService)
		{
			this.claimApi = claimApi;
			this.mainThreadDispatcher = mainThreadDispatcher;
			this.loggingService = loggingService;
		}

		public int? NumberOfPatients
		{
			get
			{
				return this.numberOfPatients;
			}
			set
			{
				base.SetProperty<int?>(ref this.numberOfPatients, value, ResourceStrings.GetString(51343));
			}
		}

		public string ItemInputText
		{
			get
			{
				return this.itemInputText;
			}
			set
			{
				if (base.SetProperty<string>(ref this.itemInputText, value, ResourceStrings.GetString(51356)))
				{
					// Runs only when SetProperty reports a change, so assigning the same text
					// again starts no lookup and cancels nothing.
					CancellationTokenSource cancellationTokenSource = this.searchCancellation;
					if (cancellationTokenSource != null)
					{
						cancellationTokenSource.Cancel();
					}
					this.searchCancellation = new CancellationTokenSource();
					CancellationToken token = this.searchCancellation.Token;
					// Input such as "  " trims to empty, so blank text clears ClaimItem instead of
					// sending a query.
					string searchText = value != null ? value.Trim() : null;
					if (StringChecks.HasText(searchText))
					{
						// TreatmentDate is read when the text changes. Changing the date alone
						// starts no new search.
						Task.Run(async delegate()
						{
							await this.LoadClaimItemAsync(searchText, this.TreatmentDate, token);
						}, token);
						return;
					}
					this.ClaimItem = null;
				}
			}
		}

		public ClaimItemModel ClaimItem
		{
			get
			{
				return this.claimItem;
			}
			set
			{
				base.SetProperty<ClaimItemModel>(ref this.claimItem, value, ResourceStrings.GetString(51433));
			}
		}

		protected override void AddChildValidationRules()
		{
			// The first rule requires a selected item. The second passes when the input text has
			// no value or is blank per StringChecks, and otherwise also needs a found item. Both
			// report the same message against ClaimItem.
			this.AddValidationRule(viewModel => (viewModel as ClaimItemEditor).ClaimItem, viewModel => (viewModel as ClaimItemEditor).ClaimItem != null, AppResources.ClaimScreenAddTreatmentListItemNotSelectedError);
			this.AddValidationRule(viewModel => (viewModel as ClaimItemEditor).ClaimItem, viewModel => !StringChecks.HasValue((viewModel as ClaimItemEditor).ItemInputText) || StringChecks.IsBlank((viewModel as ClaimItemEditor).ItemInputText) || (viewModel as ClaimItemEditor).ClaimItem != null, AppResources.ClaimScreenAddTreatmentListItemNotSelectedError);
		}

		public override void EditItem(ProviderDetails provider, BillableItem item)
		{
			// The base runs first, so the fields below overwrite whatever it set. If the stored
			// text differs from the current text, setting ItemInputText last starts a lookup whose
			// reply can replace the ClaimItem copied just above.
			base.EditItem(provider, item);
			this.ClaimItem = item.ClaimItem;
			this.NumberOfPatients = item.NumberOfPatients;
			this.ItemInputText = item.ItemInputText;
		}

		public override void AddItem(ProviderDetails provider, long? memberId, DateTime? treatmentDate)
		{
			base.AddItem(provider, memberId, treatmentDate);
			// ClaimItem is cleared directly because setting ItemInputText to null changes nothing
			// when it is already null.
			this.ClaimItem = null;
			this.NumberOfPatients = null;
			this.ItemInputText = null;
		}

		/// <summary>
		/// ClaimItem and Member are assigned by reference, so the copy shares those objects with
		/// the source item.
		/// </summary>
		public override BillableItem CreateCopy(BillableItem item)
		{
			return new BillableItem
			{
				Qty = item.Qty,
				Cost = item.Cost,
				Member = item.Member,
				ClaimItem = item.ClaimItem,
				InArrears = item.InArrears,
				ItemInputText = item.ItemInputText,
				DateOfTreatment = item.DateOfTreatment,
				NumberOfPatients = item.NumberOfPatients,
				MedicareBenefit = item.MedicareBenefit
			};
		}

		/// <summary>
		/// Returns false when nothing is being edited. Otherwise it returns true unless claim item
		/// (compared with ==), cost, date, member, input text, patient count and Medicare benefit
		/// all match. A null member on the edited item always counts as a change.
		/// </summary>
		protected override bool HasItemChanged()
		{
			if (this.editingItem == null)
			{
				return false;
			}
			if (this.editingItem.ClaimItem == this.ClaimItem && this.editingItem.Cost == this.TreatmentCost && this.editingItem.DateOfTreatment == this.TreatmentDate)
			{
				CoveredPerson member = this.editingItem.Member;
				if (member != null && member.Equals(this.TreatmentMember) && this.editingItem.ItemInputText == this.ItemInputText && this.editingItem.NumberOfPatients == this.NumberOfPatients)
				{
					return this.editingItem.MedicareBenefit != this.TreatmentMedicareBenefit;
				}
			}
			return true;
		}

		/// <summary>
		/// Qty is always 1 for a new item. UpdateItem leaves Qty untouched.
		/// </summary>
		protected override BillableItem CreateNewItem()
		{
			return new BillableItem
			{
				DateOfTreatment = this.TreatmentDate,
				Member = this.TreatmentMember,
				ClaimItem = this.ClaimItem,
				Cost = this.TreatmentCost,
				Qty = 1,
				NumberOfPatients = this.NumberOfPatients,
				ItemInputText = this.ItemInputText,
				MedicareBenefit = this.TreatmentMedicareBenefit
			};
		}

		protected override bool UpdateItem(BillableItem item)
		{
			// The comparison runs before the fields are overwritten. If item is the edited item,
			// comparing afterwards would always report no change.
			bool changed = this.HasItemChanged();
			item.Cost = this.TreatmentCost;
			item.ClaimItem = this.ClaimItem;
			item.DateOfTreatment = this.TreatmentDate;
			item.Member = this.TreatmentMember;
			item.NumberOfPatients = this.NumberOfPatients;
			item.ItemInputText = this.ItemInputText;
			item.MedicareBenefit = this.TreatmentMedicareBenefit;
			return changed;
		}

		private async Task LoadClaimItemAsync(string itemName, DateTime? treatmentDate, CancellationToken cancellationToken)
		{
			if (string.IsNullOrEmpty(itemName))
			{
				return;
			}
			// Uses the current date when no treatment date is set. Invariant culture keeps the
			// request format independent of the device locale.
			string dateOfService = treatmentDate.GetValueOrDefault(DateTime.Now).ToString(ResourceStrings.GetString(51491), CultureInfo.InvariantCulture);
			try
			{
				ApiResponse data = await this.claimApi.Value.GetClaimItemAsync(this.providerId, this.providerNumber, itemName, dateOfService, cancellationToken);
				// If a newer search cancelled this one while the request ran, it stops here and
				// its result never reaches ClaimItem.
				cancellationToken.ThrowIfCancellationRequested();
				await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(delegate()
				{
					if (data != null && data.Data != null)
					{
						// For domestic medical claims, a returned item whose name matches this one
						// resource string is treated as no match.
						if (this.IsDomesticMedical && data.Data.ItemName.Equals(ResourceStrings.GetString(51465), StringComparison.OrdinalIgnoreCase))
						{
							this.ClaimItem = null;
						}
						else
						{
							this.ClaimItem = data.Data;
							// The hint is set on the same instance that ClaimItem now holds.
							this.ClaimItem.IsInPatientCode = data.IsInPatientHint;
						}
					}
					else
					{
						this.ClaimItem = null;
					}
					// Revalidates after every reply so the error state follows the new value.
					this.ValidateProperty(viewModel => (viewModel as ClaimItemEditor).ClaimItem);
				});
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception exception)
			{
				// Other failures are logged and leave ClaimItem at its previous value, which is
				// still revalidated on the main thread.
				await this.loggingService.Value.LogHandledExceptionAsync(exception);
				await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync<bool>(new Func<bool>(this.ValidateClaimItem));
			}
		}

		/// <summary>
		/// Gives the validation a Func&lt;bool&gt; shape so it can be passed to
		/// InvokeOnMainThreadAsync&lt;bool&gt;.
		/// </summary>
		private bool ValidateClaimItem()
		{
			return this.ValidateProperty(viewModel => (viewModel as ClaimItemEditor).ClaimItem);
		}

		private readonly Lazy<IClaimApi> claimApi;

		private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

		private readonly Lazy<ILoggingService> loggingService;

		/// <summary>
		/// Holds the token source of the latest lookup and is replaced on each change of
		/// ItemInputText.
		/// </summary>
		private CancellationTokenSource searchCancellation;

		private int? numberOfPatients;

		private string itemInputText;

		private ClaimItemModel claimItem;
	}
}
