namespace App.Claims
{
    using System;
    using System.ComponentModel;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.View;
    using AndroidX.Lifecycle;
    using Bravavel.Mobile.Features.Android.Plugin.Interfaces;
    using Bravavel.Mobile.Features.Shared.Plugin.Interfaces;

    /// <inheritdoc/>
    public class AlertsHomeScreenPlugin : ObservableNotifierBase, Bravavel.Mobile.Features.Android.Plugin.Interfaces.INativeHomeScreenAlertsPlugin
    {
        private readonly HomeScreenAlertsViewModel alertsViewModel;
        private bool isInitialised;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertsHomeScreenPlugin"/> class.
        /// </summary>
        /// <param name="alertsViewModel">The home screen alerts view model.</param>
        public AlertsHomeScreenPlugin(HomeScreenAlertsViewModel alertsViewModel)
        {
            this.alertsViewModel = alertsViewModel;
            // The subscription lasts until deactivation; OnDeactivated removes it, and Dispose
            // leads there by setting IsActive to false.
            this.alertsViewModel.ObservedPropertyChanged += this.OnAlertsPropertyChanged;
        }

        /// <inheritdoc/>
        public bool IsInitialised => this.isInitialised;

        /// <inheritdoc/>
        public bool IsVisible => this.alertsViewModel.IsVisible;

        /// <inheritdoc/>
        public string Title => this.alertsViewModel.ToString();

        /// <inheritdoc/>
        public void Initialise()
        {
            if (!this.isInitialised)
            {
                this.isInitialised = true;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.IsActive = false;
        }

        /// <inheritdoc/>
        public ViewGroup GetAlertsContainerView(ViewGroup container, LayoutInflater inflater, ILifecycleOwner? lifecycleOwner)
        {
            // Views can be asked for before Initialise is called; the flag is then set here and
            // nothing else is set up.
            if (!this.isInitialised)
            {
                this.Initialise();
            }

            // With no alert items the container is returned unchanged, with no views added. The
            // getter returns a copy, so changes made to the source collection while views are
            // built do not affect this loop.
            var items = this.alertsViewModel?.AlertHomeScreenItems;

            if (items == null)
            {
                return container;
            }

            if (items.Count > 0)
            {
                var views = new System.Collections.Generic.Dictionary<string, View>();
                foreach (var item in items)
                {
                    var view = new HomeScreenTileHolder().CreateView(inflater, item.Value);
                    views.Add(item.Key, view);
                }

                foreach (var entry in views)
                {
                    // A view that already has a parent cannot be added to another one, so it is
                    // detached first.
                    var parent = (ViewGroup?)entry.Value.Parent;

                    if (parent != null)
                    {
                        parent.RemoveView(entry.Value);
                    }

                    // Each view is tagged with its item key so the card can be found in the
                    // container later.
                    entry.Value.Tag = new Java.Lang.String(entry.Key);

                    var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    // Margins are raw pixels, 40 left, right and bottom, not density-independent
                    // units.
                    layoutParams.SetMargins(40, 0, 40, 40);
                    container.AddView(entry.Value, layoutParams);
                }
            }

            return container;
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            this.alertsViewModel.ObservedPropertyChanged -= this.OnAlertsPropertyChanged;
            base.OnDeactivated();
        }

        /// <summary>
        /// Handles property changes of the alerts view model.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">EventArgs.</param>
        private void OnAlertsPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A change to either watched property is passed on under the first name only, so
            // listeners only need to watch that one.
            if (e.PropertyName == ResourceStrings.GetString(3723) || e.PropertyName == ResourceStrings.GetString(3729))
            {
                this.OnPropertyChanged(ResourceStrings.GetString(3723));
            }
        }
    }
}
