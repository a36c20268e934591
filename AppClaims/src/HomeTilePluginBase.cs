/*
 * Adapts a home-screen view model into a native home tile. Title and visibility are read from the
 * view model, giving an empty title or a hidden tile when the model or its item is null, and the
 * tile view is built from its HomeScreenItem. Initialise must be called before view-model changes
 * reach listeners, because only it attaches the relay handler. Dispose clears IsActive so that
 * OnDeactivated detaches that handler again.
 */
namespace App.Claims
{
    using System.ComponentModel;
    using Android.Views;
    using AndroidX.Lifecycle;

    /// <inheritdoc/>
    public class HomeTilePluginBase<TViewModel>
        : ObservableNotifierBase, Bravavel.Mobile.Features.Android.Plugin.Interfaces.INativeHomeTilePlugin
        where TViewModel : HomeScreenViewModelBase
    {
        private readonly TViewModel viewModel;
        private bool isInitialised;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginBase{TViewModel}"/> class.
        /// </summary>
        /// <param name="viewModel">The home tile view model.</param>
        protected HomeTilePluginBase(TViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <inheritdoc/>
        public bool IsInitialised
        {
            get => this.isInitialised;
            private set => this.isInitialised = value;
        }

        /// <inheritdoc/>
        public virtual string Title => this.viewModel?.HomeScreenItem?.Title ?? string.Empty;

        /// <inheritdoc/>
        public virtual bool IsVisible => this.viewModel?.IsVisible ?? false;

        /// <inheritdoc/>
        public virtual View GetHomeTileView(LayoutInflater inflater, ILifecycleOwner? lifecycleOwner)
        {
            // A new view holder is created on each call, and the item passed to it may be null
            // when the view model or its item is null.
            return new HomeScreenItemViewHolder2().InflateAndBind(inflater, this.viewModel?.HomeScreenItem);
        }

        /// <inheritdoc/>
        public virtual void Initialise()
        {
            if (this.IsInitialised == false)
            {
                this.IsInitialised = true;
            }

            // The subscription sits outside the flag check, so it runs on every call to
            // Initialise.
            this.viewModel.ObservedPropertyChanged += this.OnViewModelPropertyChanged;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // ObservableRecipient calls OnDeactivated when IsActive changes from true to false,
            // and that override is where the view-model handler is removed.
            this.IsActive = false;
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            this.viewModel.ObservedPropertyChanged -= this.OnViewModelPropertyChanged;
            // Keeps ObservableRecipient's own deactivation, such as unregistering from its
            // messenger.
            base.OnDeactivated();
        }

        /// <summary>
        /// Handles property changes of the tile view model.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">EventArgs.</param>
        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs? e)
        {
            // A null event or property name makes the comparison null rather than true, so nothing
            // is raised. Matching names are re-raised under the same name, which through
            // ObservableNotifierBase reaches both normal and weak subscribers.
            if (e?.PropertyName?.Equals(ResourceStrings.GetString(1706)) == true)
            {
                this.OnPropertyChanged(ResourceStrings.GetString(1706));
            }

            if (e?.PropertyName?.Equals(ResourceStrings.GetString(1712)) == true)
            {
                this.OnPropertyChanged(ResourceStrings.GetString(1712));
            }
        }
    }
}
