/*
 * Rebuilds the home screen list and applies membership data to the view model. LoadHomeItemsAsync
 * puts a header item, the cards of visible covered members and a footer item into a new collection
 * under refreshLock, then adds each member's alerts. LoadMembershipAsync resets state when there
 * is no membership; otherwise it runs the account, cover, selection and premium updates at once.
 * ApplyAccountAsync sets the Show flags from permission bits and feature checks, then logs cohort
 * analytics.
 */
namespace App.Claims
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Threading.Tasks;
	using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

	public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
	{
		private async Task LoadHomeItemsAsync()
		{
			if (urlRouter.Value.IsLoggingOut() || coveredMembers == null)
			{
				return;
			}

			// Rebuilds are serialized. The lock is released in the finally block, so an exception
			// still frees it for the next reload.
			await refreshLock.WaitAsync();
			var ebusAlerts = new List<Task>();
			try
			{
				var alerts = new List<HomeScreenItemBase>();

				// Header and footer instances are reused from the current list when present, so
				// they keep their state across reloads.
				var ebusWidget = HomeScreenItems?.FirstOrDefault(x => x is HeaderScreenItem) ?? new HeaderScreenItem();
				var pbsWidget = HomeScreenItems?.FirstOrDefault(x => x is FooterScreenItem) ?? new FooterScreenItem();

				alerts.Add(ebusWidget);

				foreach (var widget in coveredMembers.Value)
				{
					if (widget.HomeScreenItem != null)
					{
						if (widget.IsVisible)
						{
							// Only hidden cards reach the subscription code below; visible cards
							// skip it through the continue.
							alerts.Add(widget.HomeScreenItem);
							continue;
						}

						if (alerts.Contains(widget.HomeScreenItem))
						{
							alerts.Remove(widget.HomeScreenItem);
						}
					}

					// Hidden cards stay subscribed so new alerts on them still reach the home
					// list; each reload replaces any earlier subscription rather than adding another.
					widget.Alerts.CollectionChanged -= OnHomeScreenItemsChanged;
					widget.Alerts.CollectionChanged += OnHomeScreenItemsChanged;
					ebusAlerts.AddRange(widget.Alerts.Select(AddItemAsync));
					widget.PropertyChanged -= OnPropertyChanged;
					widget.PropertyChanged += OnPropertyChanged;
				}

				alerts.Add(pbsWidget);

				// Assigning a new collection replaces the whole list in one step instead of
				// changing the bound list item by item.
				HomeScreenItems = new ObservableCollection<HomeScreenItemBase>(alerts);
			}
			finally
			{
				refreshLock.Release();
			}

			// The alert tasks are awaited only after the lock is released.
			await Task.WhenAll(ebusAlerts);
		}

		private async Task ApplyAccountAsync(MembershipInfo membership)
		{
			if (membership == null)
			{
				return;
			}

			var permissions = membership.Permissions;

			// All four feature checks start before any is awaited, so they run at the same time.
			var lifetimeFeatureTask = coverDataSource.Value.IsFeatureOnAsync(CardFeature.Flag16, true);
			var flag1Task = coverDataSource.Value.IsFeatureOnAsync(CardFeature.Flag1, true);
			var ageDiscountTask = digitalCardService.Value.IsFeatureOnAsync();
			var flag8Task = coverDataSource.Value.IsFeatureOnAsync(CardFeature.Flag8, true);

			await Task.WhenAll(lifetimeFeatureTask, flag1Task, ageDiscountTask, flag8Task);

			// Each field is shown only when its permission bit is set in the membership's flags.
			ShowLifetimeHealthCover = permissions.HasFlag(SecurityPermissions.FieldLifetimeHealthCoverLoading);
			ShowMemberSince = permissions.HasFlag(SecurityPermissions.FieldMemberSince);
			ShowLastPaymentReceived = permissions.HasFlag(SecurityPermissions.FieldLastPaymentReceivedDate);
			ShowPremium = permissions.HasFlag(SecurityPermissions.FieldPremium);
			ShowGovernmentRebate = permissions.HasFlag(SecurityPermissions.ChangeRebateTier);
			ShowCoverUntil = permissions.HasFlag(SecurityPermissions.FieldCoverUntil);
			ShowFamilyType = permissions.HasFlag(SecurityPermissions.FieldFamilyType);

			ShowAgeBasedDiscount = await lifetimeFeatureTask;
			IsMessagingToggledOn = await ageDiscountTask;

			if (await CheckHomeScreenAsync())
			{
				// The GP pilot cohort event is logged only when CheckHomeScreenAsync returns true.
				// The e-pharmacy check below runs either way.
				if (await coverTiming.Value.IsInDomesticGpPilotCohortAsync())
				{
					coverStateSource.Value.LogEvent(AnalyticsEvents.DomesticGpPilotCohort, BuildMembershipAnalyticsParams());
				}
			}

			if (await coverTiming.Value.IsInEPharmacyCohortAsync())
			{
				coverStateSource.Value.LogEvent(AnalyticsEvents.EPharmacyCohort, BuildAnalyticsParamsWithPostcode());
			}
		}

		private async Task LoadMembershipAsync()
		{
			var member = coverTiming.Value.Membership;
			if (member == null)
			{
				await ResetCoverState();
				return;
			}

			var card = coverTiming.Value.Card;
			var coverType = await coverTiming.Value.GetCoverTypeAsync();

			// These four updates run at the same time, and this method finishes only when all of
			// them have completed.
			await Task.WhenAll(ApplyAccountAsync(member), ApplyCover(member, coverType), HandleSelectionAsync(card), ApplyPremiumDetailsAsync(member.MembershipPaymentDetails));
		}
	}
}
