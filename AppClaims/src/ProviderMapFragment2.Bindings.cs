/*
 * Connects the provider map screen's widgets and map drawing to its ProviderSearchViewModel5 by
 * registering data bindings. View model properties such as ProviderCategory, ProviderType,
 * IsOshcMember, SuburbBoundary and CurrentLocation either set view visibility through converter
 * functions or call handler methods when they change. Spinner selections and search text travel
 * the other way, through bindings that observe a widget event. Several properties feed more than
 * one binding, so one change reaches every handler registered for it. The base class's bindings
 * are attached before any of these.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Core.Services;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using GoogleMapsUtils.Android.Clustering;
using Java.Interop;
using Java.Util.Logging;
using System;
using System.Collections.Concurrent;

namespace App.Claims;

public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, Android.Gms.Maps.GoogleMap.IOnMapLoadedCallback, IJavaObject, IDisposable, IJavaPeerable, IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
{
    protected override void AttachBindings()
    {
        // Runs the base class's binding setup before this class adds its own; leaving it out would
        // skip whatever the base class registers.
        base.AttachBindings();
        // Here the spinner is the source. The binding listens for the item-selected event named by
        // the ResourceStrings lookup, so each user pick reaches OnCategorySpinnerSelected.
        this.AddBinding(BindingFactory2.SetBinding(this, () => ProviderTypeSpinner.SelectedItemPosition, BindingMode.Default, 0, 0).ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(ResourceStrings.GetString(23884)).WhenSourceChanges(OnCategorySpinnerSelected));
        // ProviderCategory is bound several times in this method: to this handler, to
        // FilterDivider and MapBackgroundView visibility, and to RefreshOnCategoryChange,
        // UpdateToggleButtonVisibility and ScheduleLayoutUpdate. Each binding reacts on its own.
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderCategory, BindingMode.Default, ProviderCategory.NotDecided, ProviderCategory.NotDecided).WhenSourceChanges(OnProviderCategoryChanged));
        this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderCategory, () => FilterDivider.Visibility, BindingMode.OneWay, ProviderCategory.NotDecided, ProviderCategory.NotDecided).ConvertSourceToTarget(GetProviderTypeVisibility));
        // ProviderType also fans out to RefreshSearchIfTypeSet, UpdateToggleButtonVisibility and
        // ScheduleLayoutUpdate further down. ScheduleLayoutUpdate is registered for it at two
        // places.
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderType, BindingMode.Default, ProviderType.Empty, ProviderType.Empty).WhenSourceChanges(ApplyProviderSelection));
        this.AddBinding(BindingFactory2.SetBinding(this, () => SortSpinner.SelectedItem, BindingMode.Default, null, null).ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(ResourceStrings.GetString(23884)).WhenSourceChanges(OnProviderTypeSelected));

        // Converter delegates are kept in static DelegateCache fields. The first attach builds
        // each one from DelegateCache.Instance and stores it, and later attaches reuse the stored
        // delegate instead of creating a new one.
        Func<bool, ViewStates> visibleSelector = DelegateCache.VisibleViewStateSelector;
        if (visibleSelector == null)
        {
            visibleSelector = DelegateCache.Instance.ToVisibility;
            DelegateCache.VisibleViewStateSelector = visibleSelector;
        }
        // IsOshcMember drives ResultsTitle here and ProviderTypeSpinner below, through two
        // different cached converters.
        AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsOshcMember, () => ResultsTitle.Visibility, BindingMode.OneWay, false, false).ConvertSourceToTarget(visibleSelector));
        Func<bool, ViewStates> inverseSelector = DelegateCache.InverseViewStateSelector;
        if (inverseSelector == null)
        {
            inverseSelector = DelegateCache.Instance.ToInverseVisibility;
            DelegateCache.InverseViewStateSelector = inverseSelector;
        }
        AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsOshcMember, () => ProviderTypeSpinner.Visibility, BindingMode.OneWay, false, false).ConvertSourceToTarget(inverseSelector));

        // This binding is TwoWay, so typing updates SearchTerm and a SearchTerm change rewrites
        // the field. The same text is also watched further down for OnSuburbTextCleared.
        this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.SearchTerm, () => SearchInput.Text, BindingMode.TwoWay, null, null));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.SelectedSuburb, BindingMode.Default, null, null).WhenSourceChanges(UpdateSuburbText));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.SuburbBoundary, BindingMode.Default, null, null).WhenSourceChanges(DrawSuburbBoundary2));
        // Fires on each text-changed event of SearchInput, not only when the text is cleared.
        // OnSuburbTextCleared receives every edit.
        this.AddBinding(BindingFactory2.SetBinding(this, () => SearchInput.Text, BindingMode.Default, null, null).ObserveSourceEvent<TextChangedEventArgs>(ResourceStrings.GetString(23931)).WhenSourceChanges(OnSuburbTextCleared));
        this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderCategory, () => MapBackgroundView.Visibility, BindingMode.OneWay, ProviderCategory.NotDecided, ProviderCategory.NotDecided).ConvertSourceToTarget(GetCategoryVisibility));
        // A change in IsLocatedInAustralia moves the map camera through MoveCameraToLocation.
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.IsLocatedInAustralia, BindingMode.Default, false, false).WhenSourceChanges(MoveCameraToLocation));
        // A new CurrentLocation goes to QueueMapSetup rather than drawing on the map directly.
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.CurrentLocation, BindingMode.Default, null, null).WhenSourceChanges(QueueMapSetup));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderType, BindingMode.Default, ProviderType.Empty, ProviderType.Empty).WhenSourceChanges(RefreshSearchIfTypeSet));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderCategory, BindingMode.Default, ProviderCategory.NotDecided, ProviderCategory.NotDecided).WhenSourceChanges(RefreshOnCategoryChange));
        // ProviderFilter changes from the view model reach SyncFilterSelection. The next binding
        // carries spinner picks the other way, to OnProviderFilterSelected.
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderFilter, BindingMode.Default, ProviderFilter.AllProviders, ProviderFilter.AllProviders).WhenSourceChanges(SyncFilterSelection));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ProviderFilterSpinner.SelectedItem, BindingMode.Default, null, null).ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(ResourceStrings.GetString(23884)).WhenSourceChanges(OnProviderFilterSelected));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderType, BindingMode.Default, ProviderType.Empty, ProviderType.Empty).WhenSourceChanges(ScheduleLayoutUpdate));
        // The toggle button's visibility depends on three properties, IsOshcMember,
        // ProviderCategory and ProviderType. A change in any one of them calls the same handler.
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.IsOshcMember, BindingMode.Default, false, false).WhenSourceChanges(UpdateToggleButtonVisibility));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderCategory, BindingMode.Default, ProviderCategory.NotDecided, ProviderCategory.NotDecided).WhenSourceChanges(UpdateToggleButtonVisibility));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderType, BindingMode.Default, ProviderType.Empty, ProviderType.Empty).WhenSourceChanges(UpdateToggleButtonVisibility));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderCategory, BindingMode.Default, ProviderCategory.NotDecided, ProviderCategory.NotDecided).WhenSourceChanges(ScheduleLayoutUpdate));
        this.AddBinding(BindingFactory2.SetBinding(this, () => ViewModel.ProviderType, BindingMode.Default, ProviderType.Empty, ProviderType.Empty).WhenSourceChanges(ScheduleLayoutUpdate));
        // SuburbBoundary already triggers DrawSuburbBoundary2 above. This second binding, built
        // with BindingFactory, also calls ShowSuburbBoundaryIfAny on each change.
        this.AddBinding(BindingFactory.SetBinding(this, () => ViewModel.SuburbBoundary, BindingMode.Default, null, null).WhenSourceChanges(ShowSuburbBoundaryIfAny));
    }
}
