/*
 * Holds one bindable item of the home screen: plain properties are stored through SetProperty, and
 * setting ItemType also picks an icon for some types. Three optional delegates drive the item's
 * two commands. ActionType is computed from the close and navigation delegates, so the setters for
 * those two delegates raise a change for ActionType themselves. PrimaryCommand and SubCommand fall
 * back on each other when their own delegate is missing. OnDeactivated clears the delegates on
 * this item and on its alert and attached items, and only then calls the base.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Model;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// UI model for HomeScreen items.
    /// </summary>
    public sealed partial class HomeScreenItem : HomeScreenItemBase
    {
        private Guid? id;

        private ScreenKind? icon;

        private string? title;

        private string? description;

        private string? subText;

        private string? subValue;

        private bool hasSubAction;

        private bool hideSubInformation;

        private bool isSubTextClickable;

        /// <summary>
        /// Nested item shown with this one; its delegates are cleared together with this item's in
        /// OnDeactivated.
        /// </summary>
        private HomeScreenItem? alertInformation;

        private Action? primaryNavigationAction;

        private Action? primaryCloseAction;

        private Action? primarySubAction;

        private HomeScreenItemType? itemType;

        private RelayCommand? primaryCommand;

        private RelayCommand? subCommand;

        /// <summary>
        /// Linked item whose delegates are also cleared on deactivation; its setter below stores it
        /// without SetProperty.
        /// </summary>
        private HomeScreenItem? attachedScreenItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeScreenItem"/> class.
        /// </summary>
        /// <param name="homeScreenItemType">Screen items Type.</param>
        public HomeScreenItem(HomeScreenItemType homeScreenItemType)
        {
            // Goes through the ItemType setter, so the icon rule applies here, e.g. new
            // HomeScreenItem(HomeScreenItemType.Info) ends with Icon set to ScreenKind.Alerts.
            this.ItemType = homeScreenItemType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeScreenItem"/> class.
        /// </summary>
        public HomeScreenItem()
        {
        }

        /// <summary>
        /// Gets or sets screen items Type.
        /// </summary>
        public override HomeScreenItemType? ItemType
        {
            get
            {
                return this.itemType;
            }

            set
            {
                // The type is stored directly, with no change raised for ItemType; only the Icon
                // assignment below goes through SetProperty.
                this.itemType = value;
                // Only Info and Urgent choose an icon; any other type, null included, keeps the
                // current Icon, so an icon set earlier survives a later change to, for example,
                // Header.
                this.Icon = this.itemType switch
                {
                    HomeScreenItemType.Info => ScreenKind.Alerts,
                    HomeScreenItemType.Urgent => ScreenKind.Home,
                    _ => this.Icon,
                };
            }
        }

        /// <summary>
        /// Gets or sets id of the screen items.
        /// </summary>
        public Guid? Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.SetProperty(ref this.id, value);
            }
        }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        public string? Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.SetProperty(ref this.title, value);
            }
        }

        /// <summary>
        /// Gets or sets the description body.
        /// </summary>
        public string? Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.SetProperty(ref this.description, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether hide subinformation.
        /// </summary>
        public bool HideSubInformation
        {
            get
            {
                return this.hideSubInformation;
            }

            set
            {
                this.SetProperty(ref this.hideSubInformation, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether subinformation text is clickable.
        /// </summary>
        public bool IsSubTextClickable
        {
            get
            {
                return this.isSubTextClickable;
            }

            set
            {
                this.SetProperty(ref this.isSubTextClickable, value);
            }
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        public ScreenKind? Icon
        {
            get
            {
                return this.icon;
            }

            set
            {
                this.SetProperty(ref this.icon, value);
            }
        }

        /// <summary>
        /// Gets or sets sub text.
        /// </summary>
        public string? SubText
        {
            get
            {
                return this.subText;
            }

            set
            {
                this.SetProperty(ref this.subText, value);
            }
        }

        /// <summary>
        /// Gets or sets inner text.
        /// </summary>
        public string? SubValue
        {
            get
            {
                return this.subValue;
            }

            set
            {
                this.SetProperty(ref this.subValue, value);
            }
        }

        /// <summary>
        /// Gets or sets the alert information item.
        /// </summary>
        public HomeScreenItem? AlertInformation
        {
            get
            {
                return this.alertInformation;
            }

            set
            {
                this.SetProperty(ref this.alertInformation, value);
            }
        }

        /// <summary>
        /// Gets action Type.
        /// </summary>
        public HomeScreenItemAction ActionType => this.PrimaryCloseAction != null ?
            HomeScreenItemAction.Close : this.PrimaryNavigationAction != null ? HomeScreenItemAction.Navigate : HomeScreenItemAction.None;

        /// <summary>
        /// Gets or sets navigation action.
        /// </summary>
        public Action? PrimaryNavigationAction
        {
            get
            {
                return this.primaryNavigationAction;
            }

            set
            {
                // Delegate equality compares invocation lists, so assigning the same delegate
                // again returns here and raises nothing.
                if (this.primaryNavigationAction == value)
                {
                    return;
                }

                this.primaryNavigationAction = value;
                // ActionType has no backing field, so its change is raised here by hand. Close
                // wins over Navigate: with both delegates set ActionType is Close, with only this
                // one it is Navigate, and with neither it is None.
                this.OnPropertyChanged(nameof(this.ActionType));
            }
        }

        /// <summary>
        /// Gets or sets close action.
        /// </summary>
        public Action? PrimaryCloseAction
        {
            get
            {
                return this.primaryCloseAction;
            }

            set
            {
                if (this.primaryCloseAction == value)
                {
                    return;
                }

                this.primaryCloseAction = value;
                // Setting or clearing the close delegate can switch ActionType between Close,
                // Navigate and None, so the change is raised here.
                this.OnPropertyChanged(nameof(this.ActionType));
            }
        }

        /// <summary>
        /// Gets or sets sub cell action.
        /// </summary>
        public Action? PrimarySubAction
        {
            get
            {
                return this.primarySubAction;
            }

            set
            {
                if (this.primarySubAction == value)
                {
                    return;
                }

                this.primarySubAction = value;
                // HasSubAction mirrors whether a sub delegate exists; PerformMainAction and
                // PerformSubAction decide their fallback from it.
                this.HasSubAction = value != null;
            }
        }

        /// <summary>
        /// Gets or sets attached screen's item.
        /// </summary>
        public HomeScreenItem? AttachedScreenItem
        {
            get
            {
                return this.attachedScreenItem;
            }

            set
            {
                // Stored without SetProperty, so no change notification is raised for this
                // property.
                this.attachedScreenItem = value;
            }
        }

        /// <summary>
        /// Gets Command for primary action.
        /// </summary>
        public RelayCommand PrimaryCommand
        {
            get
            {
                // Built on first read and cached, so every binding gets the same command instance.
                return this.primaryCommand ??= new RelayCommand(this.PerformMainAction);
            }
        }

        /// <summary>
        /// Gets Command for secondary action.
        /// </summary>
        public RelayCommand SubCommand
        {
            get
            {
                // Also cached after first read; it runs PerformSubAction, which may fall through
                // to the main action.
                return this.subCommand ??= new RelayCommand(this.PerformSubAction);
            }
        }

        private bool HasSubAction
        {
            get => this.hasSubAction;
            // Private, but still set through SetProperty, so it notifies like the public
            // properties.
            set => this.SetProperty(ref this.hasSubAction, value);
        }

        /// <summary>
        /// On Deactivated.
        /// </summary>
        protected override void OnDeactivated()
        {
            // Clearing through the setters raises ActionType changes and resets HasSubAction to
            // false, which leaves both commands doing nothing, and drops the item's references to
            // the delegates.
            this.PrimaryNavigationAction = null;
            this.PrimaryCloseAction = null;
            this.PrimarySubAction = null;

            // Only the nested item's delegates are cleared here; its own OnDeactivated is not
            // called.
            if (this.AlertInformation is not null)
            {
                this.AlertInformation.PrimaryCloseAction = null;
                this.AlertInformation.PrimaryNavigationAction = null;
                this.AlertInformation.PrimarySubAction = null;
            }

            if (this.AttachedScreenItem is not null)
            {
                this.AttachedScreenItem.PrimaryNavigationAction = null;
                this.AttachedScreenItem.PrimaryCloseAction = null;
                this.AttachedScreenItem.PrimarySubAction = null;
            }

            // Runs after every delegate has been cleared.
            base.OnDeactivated();
        }

        private void PerformMainAction()
        {
            // The delegate is chosen from ActionType, so close is preferred over navigation
            // whenever both are set.
            switch (this.ActionType)
            {
                case HomeScreenItemAction.None:
                    // With no primary delegate the main command falls back to the sub delegate.
                    // For example, an item with only PrimarySubAction set runs it through
                    // PrimaryCommand: ActionType is None, HasSubAction is true, and
                    // PerformSubAction invokes it.
                    if (this.HasSubAction)
                    {
                        this.PerformSubAction();
                    }

                    return;
                case HomeScreenItemAction.Close:
                    this.PrimaryCloseAction?.Invoke();
                    return;
                case HomeScreenItemAction.Navigate:
                    this.PrimaryNavigationAction?.Invoke();
                    return;
                default:
                    return;
            }
        }

        private void PerformSubAction()
        {
            // The two methods cannot loop, because main calls sub only when HasSubAction is true
            // and sub calls main only when it is false.
            if (this.HasSubAction)
            {
                this.PrimarySubAction?.Invoke();
            }
            else if (this.ActionType != HomeScreenItemAction.None)
            {
                // For example, an item with only PrimaryNavigationAction set runs it through
                // SubCommand: HasSubAction is false, ActionType is Navigate, and PerformMainAction
                // invokes the navigation. With no delegates at all, neither command does anything.
                this.PerformMainAction();
            }
        }
    }
}
