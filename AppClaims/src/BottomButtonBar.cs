using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Microsoft.Maui.ApplicationModel;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Button = Android.Widget.Button;
using Java.Lang;

namespace App.Claims
{
    /// <summary>
    /// The BottomButtonBar layout.
    /// </summary>
    [Register("bravavel.mobile.mybupa.droid.controls.bottombuttonbar.BottomButtonBar")]
    public class BottomButtonBar : ConstraintLayout, ViewTreeObserver.IOnGlobalLayoutListener, PopupMenu.IOnMenuItemClickListener
    {
        /// <summary>
        /// The resource id of the scroll view container in the parent layout.
        /// </summary>
        private const int ScrollContainerId = Resource.Id.scroll_view;

        /// <summary>
        /// The resource id of the shadow view.
        /// </summary>
        private const int ShadowViewId = Resource.Id.scroll_indicator_view;

        /// <summary>
        /// The resource id of the primary button.
        /// </summary>
        private const int PrimaryButtonId = Resource.Id.primary_button;

        /// <summary>
        /// The resource id of the secondary button.
        /// </summary>
        private const int SecondaryButtonId = Resource.Id.secondary_button;

        /// <summary>
        /// The layout resource id for the low style.
        /// </summary>
        private const int LowLayoutId = Resource.Layout.VerticalSecondaryButtonLayout;

        /// <summary>
        /// The layout resource id for the normal style.
        /// </summary>
        private const int NormalLayoutId = Resource.Layout.VerticalSecondaryButtonNoBorderLayout;

        /// <summary>
        /// The layout resource id for the high style.
        /// </summary>
        private const int HighLayoutId = Resource.Layout.HorizontalSecondaryButtonLayout;

        /// <summary>
        /// The layout resource id for the highest style.
        /// </summary>
        private const int HighestLayoutId = Resource.Layout.HorizontalIconSecondaryButtonLayout;

        /// <summary>
        /// The layout resource id used for any other style.
        /// </summary>
        private const int DefaultLayoutId = Resource.Layout.PrimaryButtonLayout;

        /// <summary>
        /// The color resource id of the enabled primary button text.
        /// </summary>
        private const int EnabledTextColorId = 2131100795;

        /// <summary>
        /// The color resource id of the disabled primary button text.
        /// </summary>
        private const int DisabledTextColorId = 2131099821;

        /// <summary>
        /// The string resource id of the last overflow menu item.
        /// </summary>
        private const int OverflowMenuLastItemTextId = 2131951757;

        /// <summary>
        /// The index of the button bar type attribute.
        /// </summary>
        private const int ButtonBarTypeIndex = 0;

        /// <summary>
        /// The index of the primary text attribute.
        /// </summary>
        private const int PrimaryTextIndex = 1;

        /// <summary>
        /// The index of the secondary action text attribute.
        /// </summary>
        private const int SecondaryActionTextIndex = 2;

        /// <summary>
        /// The index of the image variant attribute.
        /// </summary>
        private const int ImageVariantIndex = 3;

        /// <summary>
        /// A value indicating whether this instance of object has been disposed.
        /// </summary>
        private bool isDisposedValue;

        /// <summary>
        /// An enumeration to determine the type of button bar to be used.
        /// </summary>
        private Priority2 actionButtonType;

        /// <summary>
        /// The primary button title.
        /// </summary>
        private string primaryButtonTitle;

        /// <summary>
        /// The secondary button title.
        /// </summary>
        private string secondaryButtonTitle;

        /// <summary>
        /// The primary button.
        /// </summary>
        private Android.Widget.Button primaryButton;

        /// <summary>
        /// The secondary button.
        /// </summary>
        private Android.Widget.Button secondaryButton;

        /// <summary>
        /// The overflow menu button.
        /// </summary>
        private PopupMenu overflowMenu;

        /// <summary>
        /// The image button to be used in the third button.
        /// </summary>
        private ImageButton imageButton;

        /// <summary>
        /// The shadow view.
        /// </summary>
        private View shadowView;

        /// <summary>
        /// The image icon source.
        /// </summary>
        private Drawable imageIconSource;

        /// <summary>
        /// The context reference.
        /// </summary>
        private WeakReference<Context> context;

        /// <summary>
        /// The overflow menu secondary text.
        /// </summary>
        private List<string> overflowMenuSecondaryText;

        /// <summary>
        /// A value indicating whether is the primary button enabled.
        /// </summary>
        private bool isPrimaryButtonEnabled = true;

        /// <summary>
        /// The action for clicking the primary action.
        /// </summary>
        private ActionCommand primaryActionClicked;

        /// <summary>
        /// The action for clicking the secondary action.
        /// </summary>
        private ActionCommand secondaryActionClicked;

        /// <summary>
        /// The action for clicking the overflow secondary action.
        /// </summary>
        private ActionCommandWithArg<IMenuItem> overflowMenuSecondaryActionClicked;

        /// <summary>
        /// Initializes a new instance of the <see cref="BottomButtonBar"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer type.</param>
        protected BottomButtonBar(IntPtr handle, JniHandleOwnership transfer)
        : base(handle, transfer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BottomButtonBar" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attributes.</param>
        public BottomButtonBar(Context context, IAttributeSet attrs)
        : base(context, attrs)
        {
            this.Init(context, attrs);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BottomButtonBar"/> class.
        /// </summary>
        /// <param name="context">The context reference.</param>
        /// <param name="attrs">The attribute set.</param>
        /// <param name="defStyleAttr">The default style.</param>
        public BottomButtonBar(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.Init(context, attrs);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BottomButtonBar"/> class.
        /// </summary>
        /// <param name="context">The context reference.</param>
        /// <param name="attrs">The attribute set.</param>
        /// <param name="defStyleAttr">The default style.</param>
        /// <param name="defStyleRes">The default style resource id.</param>
        public BottomButtonBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.Init(context, attrs);
        }

        /// <summary>
        /// Gets or sets the command for the primary action button.
        /// </summary>
        public ActionCommand PrimaryClick
        {
            get { return this.primaryActionClicked; }
            set { this.primaryActionClicked = value; }
        }

        /// <summary>
        /// Gets or sets the command for the secondary action button.
        /// </summary>
        public ActionCommand SecondaryClick
        {
            get { return this.secondaryActionClicked; }
            set { this.secondaryActionClicked = value; }
        }

        /// <summary>
        /// Gets or sets the command for the overflow menu items.
        /// </summary>
        public ActionCommandWithArg<IMenuItem> MenuItemSelected
        {
            get { return this.overflowMenuSecondaryActionClicked; }
            set { this.overflowMenuSecondaryActionClicked = value; }
        }

        /// <summary>
        /// Gets or sets the value of the primary action button text.
        /// </summary>
        public string PrimaryText
        {
            get { return this.primaryButtonTitle; }
            set
            {
                if (this.primaryButtonTitle == value)
                {
                    return;
                }

                // The cached title and the button text are set together so that a later rebuild in
                // AddButton reapplies the same text.
                this.primaryButtonTitle = this.primaryButton.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the secondary action button text.
        /// </summary>
        public string SecondaryText
        {
            get { return this.secondaryButtonTitle; }
            set
            {
                if (this.secondaryButtonTitle == value)
                {
                    return;
                }

                this.secondaryButtonTitle = this.secondaryButton.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the image variant drawable.
        /// </summary>
        public Drawable IconDrawable
        {
            get
            {
                return this.imageIconSource;
            }

            set
            {
                // Assigning a new drawable does not update an image button already shown; it takes
                // effect on the next rebuild.
                this.imageIconSource = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the primary button enabled state.
        /// </summary>
        public bool IsEnabled
        {
            get { return this.isPrimaryButtonEnabled; }
            set
            {
                if (this.isPrimaryButtonEnabled == value)
                {
                    return;
                }

                this.isPrimaryButtonEnabled = value;
                // The enabled state is applied to the current primary button; a later style
                // change reapplies it to the rebuilt button.
                this.SetPrimaryButtonState();
            }
        }

        /// <summary>
        /// Gets or sets the action button type enum.
        /// </summary>
        public Priority2 Style
        {
            get { return this.actionButtonType; }
            set
            {
                if (this.actionButtonType == value)
                {
                    return;
                }

                this.actionButtonType = value;
                // Changing the style reinflates the whole bar, and click handlers are attached
                // again to the new buttons.
                this.AddButton();
            }
        }

        /// <summary>
        /// Called when global layout has changed.
        /// </summary>
        public void OnGlobalLayout()
        {
            // The scroll view is looked up as a sibling in the parent layout, so the shadow only
            // works when both share the same parent.
            if ((this.Parent as ViewGroup)?.FindViewById<ScrollView>(ScrollContainerId) is { } scrollView)
            {
                this.AddShadow(scrollView);
            }

            // Both buttons are re-measured on every global layout pass because the line count is
            // known only after layout.
            this.AddTailShadow(this.primaryButton);
            this.AddTailShadow(this.secondaryButton);
        }

        /// <summary>
        /// To set the overflow menu list for the secondary action button.
        /// </summary>
        /// <param name="popUpMenuSecondaryText">Overflow popup menu list of the secondary button.</param>
        public void SetMenuItems(List<string> popUpMenuSecondaryText)
        {
            this.overflowMenuSecondaryText = popUpMenuSecondaryText;
        }

        /// <summary>
        /// Called when menu item is clicked.
        /// </summary>
        /// <param name="item">The menu item id.</param>
        /// <returns>True.</returns>
        public bool OnMenuItemClick(IMenuItem item)
        {
            if (this.MenuItemSelected == null)
            {
                // Returning true marks the click as handled even when no command is set.
                return true;
            }

            this.MenuItemSelected.Execute(item);

            return true;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (this.isDisposedValue)
            {
                return;
            }

            // Handlers are removed before disposal so that no click can reach this bar once it is
            // torn down.
            if (this.primaryButton != null)
            {
                this.primaryButton.Click -= this.OnPrimaryActionButtonClicked;
                this.primaryButton.Dispose();
                this.primaryButton = null;
            }

            if (this.secondaryButton != null)
            {
                this.secondaryButton.Click -= this.OnSecondaryActionButtonClicked;
                this.secondaryButton.Dispose();
                this.secondaryButton = null;
            }

            if (this.imageButton != null)
            {
                // The image button was wired to the secondary handler, so that handler is the one
                // removed.
                this.imageButton.Click -= this.OnSecondaryActionButtonClicked;

                this.imageButton.Dispose();
                this.imageButton = null;
            }

            this.shadowView?.Dispose();
            this.shadowView = null;

            this.imageIconSource?.Dispose();
            this.imageIconSource = null;

            this.overflowMenu?.Dispose();
            this.overflowMenu = null;

            // The view tree observer may already be released during teardown, in which case
            // removing the listener throws and is ignored.
            try
            {
                this.ViewTreeObserver?.RemoveOnGlobalLayoutListener(this);
            }
            catch (ObjectDisposedException)
            {
            }

            // The flag is set before the base call so that a repeated Dispose returns at once.
            this.isDisposedValue = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize the custom action button properties instance
        /// and creates an observer for this BottomButtonBar view.
        /// </summary>
        /// <param name="context">The context reference.</param>
        /// <param name="attrs">The attribute set.</param>
        private void Init(Context context, IAttributeSet attrs)
        {
            // With no attributes or theme nothing is inflated, so the button fields stay null and
            // setting PrimaryText, SecondaryText or IsEnabled would throw.
            if (context == null || attrs == null || context.Theme == null)
            {
                return;
            }

            this.context = new System.WeakReference<Context>(context);
            // Attribute positions below follow the PrimaryButton styleable declaration order; the
            // index constants must match it exactly.
            var attributesArray = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.PrimaryButton, 0, 0);
            try
            {
                this.primaryButtonTitle = attributesArray.GetString(PrimaryTextIndex);
                // The stored integer is used as a position in the declared order of Priority2, not
                // as its numeric value, so reordering the enum members changes which style a
                // layout attribute selects; a value past the last member throws when read.
                this.actionButtonType = (Priority2)System.Enum.GetValues(typeof(Priority2)).GetValue(attributesArray.GetInt(ButtonBarTypeIndex, 0));
                var secondaryButtonText = attributesArray.GetString(SecondaryActionTextIndex);
                // An empty string is treated the same as a missing attribute and leaves the
                // secondary title null.
                if (!string.IsNullOrEmpty(secondaryButtonText))
                {
                    this.secondaryButtonTitle = secondaryButtonText;
                }

                this.imageIconSource = attributesArray.GetDrawable(ImageVariantIndex);

                // Recycle is called only on success; the finally block still releases the managed
                // wrapper if reading an attribute throws.
                attributesArray.Recycle();
            }
            finally
            {
                attributesArray?.Dispose();
            }

            this.AddButton();

            // Add layout listeners to add shadow when button bar starts overlapping ScrollView
            var observer = this.ViewTreeObserver;
            if (observer == null)
            {
                return;
            }

            observer.AddOnGlobalLayoutListener(this);
        }

        /// <summary>
        /// Inflates the button layout based on button type.
        /// </summary>
        private void AddButton()
        {
            // The context is held weakly, so when it has been collected the layout is inflated
            // with the application context instead, which carries no activity theme.
            if (!this.context.TryGetTarget(out var context))
            {
                context = Android.App.Application.Context;
            }

            int layout;
            switch (this.actionButtonType)
            {
                case Priority2.Low:
                    layout = LowLayoutId;
                    break;
                case Priority2.Normal:
                    layout = NormalLayoutId;
                    break;
                case Priority2.High:
                    layout = HighLayoutId;
                    break;
                case Priority2.Highest:
                    layout = HighestLayoutId;
                    break;
                default:
                    layout = DefaultLayoutId;
                    break;
            }

            // Every style change rebuilds the children from scratch; the previous buttons are
            // dropped here without their Click handlers being removed, and the new views are
            // looked up again below.
            this.RemoveAllViews();
            var view = Android.Views.View.Inflate(context, layout, this);

            this.shadowView = view?.FindViewById<View>(ShadowViewId);

            this.primaryButton = view?.FindViewById<Button>(PrimaryButtonId);
            if (this.primaryButton != null)
            {
                this.primaryButton.Text = this.primaryButtonTitle;
                this.primaryButton.Click += this.OnPrimaryActionButtonClicked;
                if (!this.isPrimaryButtonEnabled)
                {
                    this.SetPrimaryButtonState();
                }
            }

            // Only these three styles look for a secondary Button; Highest uses the image button
            // instead, and any other style shows the primary button alone.
            if (this.actionButtonType is Priority2.Low or Priority2.Normal or Priority2.High)
            {
                this.secondaryButton = view?.FindViewById<Button>(SecondaryButtonId);
                if (this.secondaryButton != null)
                {
                    this.secondaryButton.Text = this.secondaryButtonTitle;
                    this.secondaryButton.Click += this.OnSecondaryActionButtonClicked;
                }
            }

            if (this.actionButtonType == Priority2.Highest)
            {
                // The Highest layout reuses the secondary button id for an ImageButton, so the
                // same id yields a Button in the other layouts and an ImageButton here; only one
                // of the two fields is assigned per style.
                this.imageButton = view?.FindViewById<ImageButton>(SecondaryButtonId);
                if (this.imageButton != null)
                {
                    this.imageButton.Click += this.OnSecondaryActionButtonClicked;

                    if (this.imageIconSource != null)
                    {
                        this.imageButton.SetImageDrawable(this.imageIconSource);
                    }
                }
            }
        }

        /// <summary>
        /// Called when primary action button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event argument.</param>
        private void OnPrimaryActionButtonClicked(object sender, System.EventArgs eventArgs)
        {
            if (this.PrimaryClick == null)
            {
                return;
            }

            this.PrimaryClick.Execute();
        }

        /// <summary>
        /// Called when the secondary action button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        private void OnSecondaryActionButtonClicked(object sender, System.EventArgs eventArgs)
        {
            // A non-empty menu list takes priority: the secondary button then opens the pop-up
            // menu and SecondaryClick is never run.
            if (this.overflowMenuSecondaryText is { Count: > 0 })
            {
                this.SetMenu(sender);
            }
            else
            {
                if (this.SecondaryClick == null)
                {
                    return;
                }

                this.SecondaryClick.Execute();
            }
        }

        /// <summary>
        /// Shrinks the button text to fit when it exceeds the maximum number of lines.
        /// </summary>
        /// <param name="button">The button to adjust.</param>
        private void AddTailShadow(Button button)
        {
            // Uniform auto-size text is only available from API level 26, so older devices keep
            // the fixed text size.
            if (button == null || (int)Build.VERSION.SdkInt < 26)
            {
                return;
            }

            // When the text wraps beyond the allowed lines, it shrinks in 1 pixel steps between 8
            // and 32; otherwise auto-sizing is switched off so short text returns to its normal
            // size.
            if (button.LineCount > button.MaxLines)
            {
                // Unit 2 is TypedValue.COMPLEX_UNIT_SP, so the sizes 8 and 32 and the step of 1
                // are scaled pixels.
                button.SetAutoSizeTextTypeUniformWithConfiguration(8, 32, 1, 2);
            }
            else
            {
                button.SetAutoSizeTextTypeWithDefaults(AutoSizeTextType.None);
            }
        }

        /// <summary>
        /// Set the button state.
        /// </summary>
        private void SetPrimaryButtonState()
        {
            this.primaryButton.Enabled = this.IsEnabled;
            // Colours are resolved against the current activity, so this needs an activity in the
            // foreground.
            this.primaryButton.SetTextColor(new Color(ContextCompat.GetColor(Platform.CurrentActivity, this.IsEnabled ? EnabledTextColorId : DisabledTextColorId)));
        }

        /// <summary>
        /// Check the height of the ScrollView and appends shadow to it.
        /// </summary>
        /// <param name="scrollView">The scrollview for the given view.</param>
        private void AddShadow(ScrollView scrollView)
        {
            var shouldShowShadow = false;
            var scrollContentView = scrollView.GetChildAt(0);
            if (scrollContentView != null)
            {
                // Example: a 600 pixel tall scroll view with 16 pixels of padding above and below
                // and 580 pixels of content needs 612 pixels, so the shadow shows; with 560 pixels
                // of content it would need 592 and stay hidden.
                shouldShowShadow = scrollView.Height < scrollContentView.Height + scrollView.PaddingTop + scrollView.PaddingBottom;
            }

            if (this.shadowView != null)
            {
                // Invisible rather than Gone keeps the shadow's space in the layout, so the
                // buttons do not shift when it toggles.
                this.shadowView.Visibility = shouldShowShadow ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Called to show the overflow menu.
        /// </summary>
        /// <param name="button">the button reference.</param>
        private void SetMenu(object button)
        {
            // A new menu is built on each tap so that it always reflects the latest list passed to
            // SetMenuItems.
            if (this.overflowMenu != null)
            {
                this.overflowMenu.Dispose();
                this.overflowMenu = null;
            }

            this.overflowMenu = new PopupMenu(this.Context, button as View, GravityFlags.Start);

            this.overflowMenu.SetOnMenuItemClickListener(this);

            foreach (var popUpMenuItem in this.overflowMenuSecondaryText)
            {
                this.overflowMenu.Menu?.Add(popUpMenuItem);
            }

            // The fixed last item is added after the caller's entries so it always appears at the
            // end of the menu.
            this.overflowMenu.Menu?.Add(OverflowMenuLastItemTextId);
            this.overflowMenu.Show();
        }
    }
}
