/*
 * Connects the provider map screen's spinners, suburb text field, panels and map to the
 * FindProviderViewModel by registering bindings when the fragment attaches them. Widget bindings
 * re-read a widget value each time its ItemSelected or TextChanged event fires and pass it to a
 * handler. View model bindings either convert a property into a view's Visibility or run a handler
 * that updates the map, the panels or the spinners. ProviderCategory and ProviderType each feed
 * several separate bindings, so one change can trigger many handlers.
 */
using Android.Gms.Maps;
using Android.Text;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using GoogleMapsUtils.Android.Clustering;

namespace App.Claims
{
    public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>, GoogleMap.IOnMapLoadedCallback, IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
    {
        protected override void AttachBindings()
        {
            // The base class's binding setup runs before any of this fragment's bindings are
            // registered.
            base.AttachBindings();

            // The position spinner's selected index is read again on each ItemSelected event and
            // passed to OnCategorySelected.
            RegisterBinding(BindingFactory.SetBinding(this, () => positionSpinner.SelectedItemPosition, ListStyle.First, 0, 0)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(nameof(positionSpinner.ItemSelected))
                .WhenSourceChanges(OnCategorySelected));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderCategory, ListStyle.First, ProviderCategory.NotDecided, ProviderCategory.NotDecided)
                .WhenSourceChanges(RefreshCategoryVisibility));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderCategory, () => categoryPanel.Visibility, ListStyle.Third, ProviderCategory.NotDecided, ProviderCategory.NotDecided)
                .ConvertSourceToTarget(GetCategoryVisibility));

            // This pairs with the binding below. The view model's ProviderType goes to
            // UpdateCategoryAndType, and the provider type spinner's selection comes back through
            // UpdateProviderType.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderType, ListStyle.First, ProviderType.Empty, ProviderType.Empty)
                .WhenSourceChanges(UpdateCategoryAndType));

            // SelectedItem is read on each ItemSelected event and may be null when nothing is
            // selected.
            RegisterBinding(BindingFactory.SetBinding(this, () => providerTypeSpinner.SelectedItem, ListStyle.First, null, null)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(nameof(providerTypeSpinner.ItemSelected))
                .WhenSourceChanges(UpdateProviderType));

            // A member flag of true shows the badge. A flag of false sets it to Gone, which also
            // removes the badge's space from the layout. The position spinner below follows the
            // same rule.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.IsOshcMember, () => memberBadge.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isOshMember => isOshMember ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.IsOshcMember, () => positionSpinner.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isOshMember => isOshMember ? ViewStates.Visible : ViewStates.Gone));

            // SearchTerm is bound directly to the suburb field's text, with no converter or
            // handler.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.SearchTerm, () => suburbInput.Text, ListStyle.Fourth, null, null));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.SelectedSuburb, ListStyle.First, null, null)
                .WhenSourceChanges(UpdateSuburbText));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.SuburbBoundary, ListStyle.First, null, null)
                .WhenSourceChanges(ShowSuburbBoundary));

            // Every edit to the suburb field passes the current text to ClearSuburbIfEmpty.
            RegisterBinding(BindingFactory.SetBinding(this, () => suburbInput.Text, ListStyle.First, null, null)
                .ObserveSourceEvent<TextChangedEventArgs>(nameof(suburbInput.TextChanged))
                .WhenSourceChanges(ClearSuburbIfEmpty));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderCategory, () => MapOverlayView.Visibility, ListStyle.Third, ProviderCategory.NotDecided, ProviderCategory.NotDecided)
                .ConvertSourceToTarget(GetCategoryVisibility2));

            // A change in IsLocatedInAustralia moves the map camera through MoveCameraToLocation.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.IsLocatedInAustralia, ListStyle.First, false, false)
                .WhenSourceChanges(MoveCameraToLocation));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.CurrentLocation, ListStyle.First, null, null)
                .WhenSourceChanges(RefreshLocationOnMainThread));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderType, ListStyle.First, ProviderType.Empty, ProviderType.Empty)
                .WhenSourceChanges(OnProviderTypeChanged));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderCategory, ListStyle.First, ProviderCategory.NotDecided, ProviderCategory.NotDecided)
                .WhenSourceChanges(ApplyCategoryChange));

            // ProviderFilter goes to SyncProviderFilterSelection, and the filter spinner's choice
            // comes back through OnProviderFilterSelected below.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderFilter, ListStyle.First, ProviderFilter.AllProviders, ProviderFilter.AllProviders)
                .WhenSourceChanges(SyncProviderFilterSelection));

            RegisterBinding(BindingFactory.SetBinding(this, () => filterSpinner.SelectedItem, ListStyle.First, null, null)
                .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(nameof(filterSpinner.ItemSelected))
                .WhenSourceChanges(OnProviderFilterSelected));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderType, ListStyle.First, ProviderType.Empty, ProviderType.Empty)
                .WhenSourceChanges(ScheduleLayoutPass));

            // UpdateToggleVisibility is registered for IsOshcMember, ProviderCategory and
            // ProviderType, so a change to any of the three runs it.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.IsOshcMember, ListStyle.First, false, false)
                .WhenSourceChanges(UpdateToggleVisibility));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderCategory, ListStyle.First, ProviderCategory.NotDecided, ProviderCategory.NotDecided)
                .WhenSourceChanges(UpdateToggleVisibility));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderType, ListStyle.First, ProviderType.Empty, ProviderType.Empty)
                .WhenSourceChanges(UpdateToggleVisibility));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderCategory, ListStyle.First, ProviderCategory.NotDecided, ProviderCategory.NotDecided)
                .WhenSourceChanges(ScheduleLayoutPass));

            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderType, ListStyle.First, ProviderType.Empty, ProviderType.Empty)
                .WhenSourceChanges(ScheduleLayoutPass));

            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.SuburbBoundary, ListStyle.First, null, null)
                .WhenSourceChanges(RedrawSuburbBoundary));
        }
    }
}
