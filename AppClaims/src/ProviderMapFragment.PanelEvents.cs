/*
 * Handles the provider map screen's UI events: camera moves, search, filter and suburb actions,
 * and a one-time layout measurement. OnGlobalLayout measures the overlay, filter spinner and
 * toggle button, then stores their heights in fields that size the bottom sheet and the map
 * padding. ConfigureAnimations builds slide animators for the toggle button, and their start
 * events run matching padding animators. OnAnimationUpdate reads the stored heights on each frame
 * to set the map padding and the bottom margin of the floating controls. Category and type choices
 * are posted to the main thread through small closure objects.
 */
using System;
using System.Linq;
using System.Threading;
using Android.Animation;
using Android.Gms.Maps;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Google.Android.Material.BottomSheet;
using GoogleMapsUtils.Android.Clustering;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
	public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>,
		GoogleMap.IOnMapLoadedCallback, IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener,
		ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
	{
		/// <summary>
		/// Only camera moves from user gestures or API animations save the search term. The search
		/// reset and boundary fade happen only while isLayoutReady is false.
		/// </summary>
		private void HandleCameraMoveStarted(object sender, GoogleMap.CameraMoveStartedEventArgs e)
		{
			if (e.Reason == GoogleMap.OnCameraMoveStartedListener.ReasonGesture ||
				e.Reason == GoogleMap.OnCameraMoveStartedListener.ReasonApiAnimation)
			{
				ViewModel.SaveSearchTerm();
				if (!isLayoutReady)
				{
					ViewModel.ResetSearchIfTermChanged();
					FadeOutBoundary();
				}
			}
		}

		private void DetachMapEvents()
		{
			// Runs only when a map exists, a search is pending and isLoading is set. Clearing
			// isLoading first makes any repeat call return here.
			if (googleMap == null || !HasPendingSearch || !isLoading)
				return;

			isLoading = false;
			googleMap.MapClick -= OnMapClick;
			googleMap.CameraChange -= OnCameraChanged;
			googleMap.CameraMoveStarted -= HandleCameraMoveStarted;
			googleMap.SetOnInfoWindowClickListener(null);
			googleMap.SetOnMarkerClickListener(null);
		}

		private void OnToggleClicked(object sender, EventArgs e)
		{
			ApplyFilterChange(true);
		}

		/// <summary>
		/// A suburb is picked automatically only when exactly one suggestion matches. With zero or
		/// several suggestions, the keyboard is just hidden.
		/// </summary>
		private void OnSuburbEditorAction(object sender, TextView.EditorActionEventArgs e)
		{
			if (ViewModel.Results.Count != 1)
			{
				HideKeyboard();
				return;
			}

			ViewModel.SelectedSuburb = ViewModel.Results.FirstOrDefault();
			suburbInput.DismissDropDown();
			HideKeyboard();
		}

		private void OnSearchRequested(object sender, EventArgs e)
		{
			// BusyState is reset to 0 atomically before a new search starts.
			Interlocked.Exchange(ref BusyState, 0);

			SearchNearbyProviders();
			ApplyFilterChange(false);

			// The analytics event is logged only when both a category and a suburb have been
			// chosen.
			if (ViewModel.ProviderCategory != ProviderCategory.NotDecided && ViewModel.SelectedSuburb != null)
			{
				ViewModel.LogAnalyticsEventCommand.Execute(StringTable.Text165);
			}
		}

		private void OnPanelRefresh(object sender, EventArgs e)
		{
			DismissSnackBarMessage();
			ResetMap();
			FadeOutBoundary();
		}

		private void OnGlobalLayout(object sender, EventArgs e)
		{
			if (contentRoot?.ViewTreeObserver == null)
				return;

			// Unsubscribes right away, so the measurements below run once for each subscription.
			contentRoot.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;

			if (isLayoutListenerAttached)
				return;

			isLayoutListenerAttached = true;

			var location = new int[2];
			MapOverlayView.GetLocationOnScreen(location);
			// An exact width with an unspecified height makes MeasuredHeight the view's natural
			// height at full content width.
			MapOverlayView.Measure(View.MeasureSpec.MakeMeasureSpec(contentRoot.Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
			filterSpinner.Measure(View.MeasureSpec.MakeMeasureSpec(contentRoot.Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

			// For example, an overlay at y 200 with height 150 gives overlayBottom 350. With
			// contentRoot.Bottom at 1800, mapBottomOffset becomes 1450.
			var overlayBottom = location[1] + MapOverlayView.MeasuredHeight;
			filterPanelHeight = MapOverlayView.MeasuredHeight;
			mapBottomOffset = contentRoot.Bottom - overlayBottom;

			if (filterSpinner.LayoutParameters is ViewGroup.MarginLayoutParams spinnerParams)
			{
				// The spinner's full footprint includes its margins. With margins of 8 and 8 and a
				// height of 48, that is 64, so mapHeightExpanded becomes 1450 - 64 = 1386.
				var spinnerHeight = spinnerParams.TopMargin + spinnerParams.BottomMargin + filterSpinner.MeasuredHeight;
				mapHeightExpanded = mapBottomOffset - spinnerHeight;

				if (bottomSheet.LayoutParameters != null)
				{
					bottomSheet.LayoutParameters.Height = filterSpinner.Visibility == ViewStates.Visible ? mapHeightExpanded : mapBottomOffset;
					var behavior = BottomSheetBehavior.From(bottomSheet);
					behavior.AddBottomSheetCallback(providerListAdapter);
					// The peek height uses integer division of the sheet height by 3. For example,
					// a height of 1386 gives 462.
					behavior.PeekHeight = bottomSheet.LayoutParameters.Height / 3;
				}
			}

			mapToggleButton.Measure(View.MeasureSpec.MakeMeasureSpec(contentRoot.Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
			mapPaddingBottom = mapToggleButton.MeasuredHeight;
			// The floating controls only get the toggle's height as bottom margin when the toggle
			// is showing.
			ApplyBottomMargin(mapToggleButton.Visibility == ViewStates.Visible ? mapPaddingBottom : 0);

			ConfigureAnimations();
			ScheduleLayoutPass();
		}

		private void ScheduleLayoutPass()
		{
			// UpdateFilterVisibility is posted only after OnGlobalLayout has set the flag, because
			// it depends on the measured heights.
			if (!isLayoutListenerAttached)
				return;

			MainThread.BeginInvokeOnMainThread(UpdateFilterVisibility);
		}

		private void ConfigureAnimations()
		{
			mapToggleButton.PivotX = 0;
			mapToggleButton.PivotY = 0;

			if (filterPanel?.LayoutTransition != null)
			{
				filterPanel.LayoutTransition.EnableTransitionType(LayoutTransitionType.Appearing);
				filterPanel.LayoutTransition.EnableTransitionType(LayoutTransitionType.Disappearing);
			}

			// Old animators are unhooked and disposed before new ones are built. This stops
			// handlers piling up when this method runs more than once.
			if (fadeInAnimator != null)
			{
				fadeInAnimator.AnimationStart -= OnExpandAnimationStart;
				fadeInAnimator.Dispose();
				fadeInAnimator = null;
			}

			if (fadeOutAnimator != null)
			{
				fadeOutAnimator.AnimationStart -= OnCollapseAnimationStart;
				fadeOutAnimator.Dispose();
				fadeOutAnimator = null;
			}

			if (expandAnimator != null)
			{
				expandAnimator.Update -= OnAnimationUpdate;
				expandAnimator.Dispose();
				expandAnimator = null;
			}

			if (collapseAnimator != null)
			{
				collapseAnimator.Update -= OnAnimationUpdate;
				collapseAnimator.Dispose();
				collapseAnimator = null;
			}

			// The toggle slides up from one button-height below its place to 0 when the layout
			// transition shows it. The reverse animator slides it down when it hides.
			fadeInAnimator = ObjectAnimator.OfFloat(mapToggleButton, "translationY", mapToggleButton.MeasuredHeight, 0);
			fadeInAnimator?.SetInterpolator(new DecelerateInterpolator());
			fadeInAnimator?.SetDuration(200);

			fadeOutAnimator = ObjectAnimator.OfFloat(mapToggleButton, "translationY", 0, mapToggleButton.MeasuredHeight);
			fadeOutAnimator?.SetInterpolator(new AccelerateInterpolator());
			fadeOutAnimator?.SetDuration(200);

			filterPanel?.LayoutTransition?.SetAnimator(LayoutTransitionType.Appearing, fadeInAnimator);
			filterPanel?.LayoutTransition?.SetAnimator(LayoutTransitionType.Disappearing, fadeOutAnimator);

			filterPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.Appearing, 200);
			filterPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.Disappearing, 200);
			filterPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.ChangeAppearing, 200);
			filterPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.ChangeDisappearing, 200);
			filterPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.Changing, 200);

			// Hooking AnimationStart links each layout-transition slide to the matching padding
			// animator below.
			if (fadeInAnimator != null)
			{
				fadeInAnimator.AnimationStart += OnExpandAnimationStart;
			}

			if (fadeOutAnimator != null)
			{
				fadeOutAnimator.AnimationStart += OnCollapseAnimationStart;
			}

			filterPanel?.LayoutTransition?.SetAnimateParentHierarchy(false);

			// The padding animates between 0 and the toggle's height, so the map's bottom edge
			// follows the sliding button.
			expandAnimator = ValueAnimator.OfInt(0, mapPaddingBottom);
			expandAnimator?.SetDuration(200);
			expandAnimator?.SetInterpolator(new DecelerateInterpolator());

			collapseAnimator = ValueAnimator.OfInt(mapPaddingBottom, 0);
			collapseAnimator?.SetDuration(200);
			collapseAnimator?.SetInterpolator(new AccelerateInterpolator());

			if (expandAnimator != null)
			{
				expandAnimator.Update += OnAnimationUpdate;
			}

			if (collapseAnimator != null)
			{
				collapseAnimator.Update += OnAnimationUpdate;
			}
		}

		private void OnExpandAnimationStart(object sender, EventArgs e)
		{
			// The opposite animator is cancelled first, so two animators never drive the padding
			// at once.
			if (collapseAnimator.IsRunning)
			{
				collapseAnimator.Cancel();
			}

			if (!expandAnimator.IsRunning)
			{
				expandAnimator.Start();
			}
		}

		private void OnCollapseAnimationStart(object sender, EventArgs e)
		{
			if (expandAnimator.IsRunning)
			{
				expandAnimator.Cancel();
			}

			if (!collapseAnimator.IsRunning)
			{
				collapseAnimator.Start();
			}
		}

		private void OnAnimationUpdate(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
		{
			// This difference equals the spinner's height plus its margins. In the example above
			// it is 1450 - 1386 = 64, which gives a top padding of 150 + 64 = 214 while the
			// spinner is visible.
			var spinnerSpace = mapBottomOffset - mapHeightExpanded;
			var newMapMargin = (int)e.Animation?.AnimatedValue;

			googleMap?.SetPadding(0, filterSpinner.Visibility == ViewStates.Visible ? filterPanelHeight + spinnerSpace : filterPanelHeight, 0, newMapMargin);
			ApplyBottomMargin(newMapMargin);
		}

		private void ApplyBottomMargin(int height)
		{
			// The margin is applied only under RelativeLayout parameters; otherwise nothing
			// changes. Reassigning the parameters and requesting layout make the new margin take
			// effect.
			if (floatingControls.LayoutParameters is RelativeLayout.LayoutParams layoutParams)
			{
				layoutParams.BottomMargin = height;
				floatingControls.LayoutParameters = layoutParams;
				floatingControls.RequestLayout();
			}
		}

		private void UpdateToggleVisibility()
		{
			// Rules for the toggle: hidden for NotDecided, shown for Doctor or Hospital whatever
			// the type, hidden for other categories whose type is Empty, and shown otherwise.
			var visibility = ViewStates.Visible;

			if (ViewModel.ProviderCategory == ProviderCategory.NotDecided)
			{
				visibility = ViewStates.Invisible;
			}
			else if (ViewModel.ProviderCategory == ProviderCategory.Doctor || ViewModel.ProviderCategory == ProviderCategory.Hospital)
			{
				visibility = ViewStates.Visible;
			}
			else if (ViewModel.ProviderType == ProviderType.Empty)
			{
				visibility = ViewStates.Invisible;
			}

			// Returning when nothing changes keeps any running animations from being cancelled for
			// no reason.
			if (mapToggleButton.Visibility == visibility)
			{
				return;
			}

			// Animators moving the other way are cancelled before the visibility switches.
			if (visibility == ViewStates.Visible)
			{
				fadeOutAnimator?.Cancel();
				collapseAnimator?.Cancel();
			}
			else
			{
				fadeInAnimator?.Cancel();
				expandAnimator?.Cancel();
			}

			floatingControls.Visibility = visibility;
			mapToggleButton.Visibility = visibility;
		}

		private void OnCategorySelected(ProviderCategory category)
		{
			// The closure carries the category into the callback that runs later on the main
			// thread.
			MainThread.BeginInvokeOnMainThread(new CategoryClosure { category = category, owner = this }.ReloadProviderTypes);
		}

		private void ApplyProviderSelection(ProviderCategory category, ProviderType type)
		{
			MainThread.BeginInvokeOnMainThread(new CategoryTypeClosure { owner = this, category = category, selectedType = type }.SelectProviderType);
		}

		private void UpdateMapBounds()
		{
			// Without both corners, the zoom is only raised to the minimum. For example, a minimum
			// of 10 with a current zoom of 8 gives 10, while 12 stays 12.
			if (bottomRightPosition == null || lastLocation == null)
			{
				ViewModel.ZoomLevel = minZoomLevel > ViewModel.ZoomLevel ? minZoomLevel : ViewModel.ZoomLevel;
				ScheduleLocationRefresh(ViewModel.CameraLocation, ViewModel.ZoomLevel, false);
				return;
			}

			if (ViewModel.ListResults.Any())
			{
				ShowPannedResults();
			}

			ViewModel.TopLeftPosition = lastLocation;
			ViewModel.BottomRightPosition = bottomRightPosition;
			ViewModel.ZoomLevel = minZoomLevel;

			ScheduleLocationRefresh(ViewModel.CameraLocation, ViewModel.ZoomLevel, false);

			// Clearing the corners means the next call takes the first branch until new corners
			// are recorded.
			bottomRightPosition = null;
			lastLocation = null;
		}

		private void ShowPendingCluster()
		{
			// A pending cluster comes first, then a pending item. Only when neither is set does a
			// nearby search run.
			if (PendingCluster != null)
			{
				OnClusterClick2(PendingCluster);
				return;
			}

			if (PendingItem != null)
			{
				OnClusterItemClick2(PendingItem);
				return;
			}

			SearchNearbyProviders();
		}
	}
}
