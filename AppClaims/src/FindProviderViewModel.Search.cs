/*
 * Helpers for the provider search: they filter practices by partnership type, build the filter and
 * category choices, and restart work that is under way. ResetSearch cancels the pending filter and
 * camera work, signals the second search state, logs an analytics event and starts new position
 * and filter updates. ResetResultsToken gives each provider load its own token and cancels the one
 * before it. The view is told about changes through the filterChanged and resultsCleared events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
	public sealed partial class FindProviderViewModel : ConnectivityViewModel, ISearchableResults<SuburbInfo>
	{
		static FindProviderViewModel()
		{
			DefaultCenter = new Position { Longitude = 133.7751, Latitude = -25.2744 };
			cameraLock = new object();
			PriorityPracticeIds = new int[] { 440, 439 };
		}

		/// <summary>
		/// MembersFirst matches practices with no partnership type as well as MembersFirst ones.
		/// The platinum and ultimate filters each match only their own type. Any other filter
		/// returns the whole list.
		/// </summary>
		private IEnumerable<Practice> FilterPractices(IEnumerable<Practice> searchResults, ProviderFilter filterType)
		{
			switch (filterType)
			{
				case ProviderFilter.MembersFirst:
					IEnumerable<Practice> membersFirst = searchResults.ToList().Where(p => p.Type == PartnershipType.None || p.Type == PartnershipType.MembersFirst);
					return membersFirst;
				case ProviderFilter.MembersFirstPlatinum:
					IEnumerable<Practice> membersFirstPlat = searchResults.ToList().Where(p => p.Type == PartnershipType.MembersFirstPlatinum);
					return membersFirstPlat;
				case ProviderFilter.MembersFirstUltimate:
					IEnumerable<Practice> membersFirstUltimate = searchResults.ToList().Where(p => p.Type == PartnershipType.MembersFirstUltimate);
					return membersFirstUltimate;
				default:
					IEnumerable<Practice> all = searchResults.ToList();
					return all;
			}
		}

		private void ResetSearch()
		{
			if (this.filterCts is not null)
			{
				this.filterCts.Cancel();
			}

			if (this.cameraCts is not null)
			{
				this.cameraCts.Cancel();
			}

			// This signals the second search state before the position and filter updates start
			// again.
			this.filterChanged.Raise(this, new SearchStateContainer(NetworkState.Second));
			this.StartPositionUpdate();
			List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
			data.Add(new KeyValuePair<string, string>(
				StringTable.Text172,
				this.ProviderCategory.ToString()));
			data.Add(new KeyValuePair<string, string>(
				StringTable.Text173,
				this.ProviderType.ToString()));
			// The analytics event carries the current category and provider type as key and value
			// pairs.
			this.analyticsService.Value.LogEvent(StringTable.Text161, data, false, false, null);
			this.StartFilterUpdate();
		}

		/// <summary>
		/// Cancelling the previous source first means a slower, older provider load cannot keep
		/// running after a newer one starts.
		/// </summary>
		private CancellationToken ResetResultsToken()
		{
			if (this.providerCts is not null)
			{
				this.providerCts.Cancel();
			}

			this.providerCts = new CancellationTokenSource();
			return this.providerCts.Token;
		}

		private void LogError(Exception exception)
		{
			this.errorLogger.Value.LogHandledException(exception);
		}

		private void NavigateToFindProvider()
		{
			this.lazyDialog.Value.NavigateTo(ViewModelLocator.CloseProvider);
		}

		private bool MatchesSelectedCategory(ProviderFilter2 p)
		{
			return p.Category == this.ProviderCategory;
		}

		private Task LocateUserAsync()
		{
			return this.RefreshProviderCategories(this.searchCancellation.Token);
		}

		private async Task DetermineLocationAsync()
		{
			this.IsLocatedInAustralia = false;
			this.CurrentLocation = await this.lazyRepository.Value.GetCurrentLocationAsync();

			// The zoom level keeps its current value unless it is effectively zero, in which case
			// it falls back to 3.
			this.ZoomLevel = this.CurrentLocation != null && this.IsLocatedInAustralia
				       ? 15
				       : Math.Abs(this.ZoomLevel) > float.Epsilon
				       ? this.ZoomLevel
				       : 3;
		}

		private void LoadFilters()
		{
			this.ProviderFilters.Add(ProviderFilter.AllProviders);
			this.ProviderFilters.Add(ProviderFilter.MembersFirst);
			// With exactly one category group, that category is selected and listed directly. With
			// more than one, or with none, NotDecided is selected and listed first, followed by
			// each group's category.
			if (this.categoryGroups.Count == 1)
			{
				ProviderFilter2 first = this.categoryGroups.FirstOrDefault();
				this.ProviderCategory = first.Category;
				this.ProviderCategories.Add(first.Category);
			}
			else
			{
				this.ProviderCategory = ProviderCategory.NotDecided;
				this.ProviderCategories.Add(this.ProviderCategory);
				foreach (ProviderFilter2 priorityData in this.categoryGroups)
				{
					this.ProviderCategories.Add(priorityData.Category);
				}
			}
		}

		private void RecenterOnSuburb()
		{
			// The search runs again only when the camera is within 0.08 of the selected suburb's
			// position and the zoom level is 15. If the suburb, its position or the camera
			// location is null, nothing happens.
			if (this.SelectedSuburb != null && this.SelectedSuburb.Position != null && this.CameraLocation != null && this.SelectedSuburb.Position.DistanceTo(this.CameraLocation) < 0.08f && Math.Abs(this.ZoomLevel - 15f) < float.Epsilon)
			{
				this.StartSearchAsync(true);
			}
		}

		private void RaiseSuburbChanged()
		{
			this.filterChanged.Raise(this, new SearchStateContainer(NetworkState.First));
		}

		/// <summary>
		/// Clearing the results comes before the event, so handlers see an empty collection.
		/// </summary>
		private void ClearResults()
		{
			this.Results.Clear();
			this.resultsClearedEvent.Raise(this, EventArgs.Empty);
		}

		private void ResetAndNotify()
		{
			this.filterChanged.Raise(this, new SearchStateContainer(NetworkState.Second));
			this.resultsClearedEvent.Raise(this, EventArgs.Empty);
		}

		private async void RefreshProvidersAsync()
		{
			await this.ShowMembersFirstPage();
		}

		private async void SelectSuburbAsync()
		{
			await this.SelectNearestPlatinumPractice();
		}
	}
}
