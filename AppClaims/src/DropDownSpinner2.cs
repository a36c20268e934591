/*
 * Auto-complete text view made to act like a spinner: it cannot take focus or show a cursor, and
 * it opens or closes its drop-down on each finger-up. Choosing an item sets SelectedPosition,
 * which raises SelectionChanged, pushes the position to a SpinnerAdapter and copies the item's
 * text into the field. A one-time global layout pass runs once the view's height is known; it
 * builds a drop-down icon scaled to that height, fixes the height and shifts the list up over the
 * field. With a wrap-content width, measuring sizes the view to its widest adapter item plus
 * padding and icon.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using System;

namespace App.Claims
{
    [global::Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/dropdownspinner/DropDownSpinner")]
    public partial class DropDownSpinner2 : AppCompatAutoCompleteTextView, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Created only in OnGlobalLayout, so it is null until the first layout, and any measuring
        /// before then adds no icon width.
        /// </summary>
        private Drawable iconDrawable;
        /// <summary>
        /// Tracks whether the last touch opened the list; touches toggle it and item clicks clear
        /// it.
        /// </summary>
        private bool isDropDownShown;
        private int selectedPosition;
        private int measuredContentWidth;
        /// <summary>
        /// Icon side length as a fraction of the view height.
        /// </summary>
        private float iconScale;
        private bool showIcon = true;
        public DropDownSpinner2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public DropDownSpinner2(Context context)
            : this(context, null)
        {
        }

        public DropDownSpinner2(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public DropDownSpinner2(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.Initialize(context, attrs);
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public int SelectedPosition
        {
            get
            {
                return this.selectedPosition;
            }

            set
            {
                this.selectedPosition = value;
                // Handlers run before the adapter and Text are updated, and the event fires even
                // when the value is unchanged; no range check is made here.
                var handler = this.SelectionChanged;
                if (handler != null)
                {
                    handler(this, new SelectionChangedEventArgs(value));
                }

                var adapter = this.Adapter as SpinnerAdapter;
                if (adapter != null)
                {
                    adapter.SelectedPosition = value;
                    // The value is used as an item index, so when a SpinnerAdapter is set it must
                    // lie within that adapter's items.
                    this.Text = (string)adapter.GetItem(value);
                }
            }
        }

        public bool ShowIcon
        {
            set
            {
                // Only a change is applied; before the first layout the icon is null, so the flag
                // is just stored and OnGlobalLayout applies it.
                if (this.showIcon == value)
                {
                    return;
                }

                this.showIcon = value;
                if (this.iconDrawable != null)
                {
                    this.UpdateIcon();
                }
            }
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {
            using (var obtainStyledAttributes = context.Theme.ObtainStyledAttributes(attrs, global::Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.DropDownSpinner, 0, 0))
            {
                // Reads index 0 of the styleable, falling back to 0.9 when the attribute is
                // absent.
                this.iconScale = obtainStyledAttributes.GetFloat(0, 0.9f);
                obtainStyledAttributes.Recycle();
            }

            this.InputType = InputTypes.TextFlagNoSuggestions;
            this.ItemClick += this.OnDropDownItemClick;
            // With no focus and no cursor the field cannot be edited, so a touch only toggles the
            // list.
            this.Focusable = false;
            this.SetCursorVisible(false);
            // Setup is deferred to layout because the icon size and the list offset depend on the
            // laid-out height.
            this.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // The width is replaced only for an AtMost (wrap-content) spec; exact widths keep the
            // base result.
            if (View.MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.AtMost)
            {
                this.SetMeasuredDimension(this.MeasureContentWidth(), this.MeasuredHeight);
            }
        }

        private int MeasureContentWidth()
        {
            if (this.Adapter == null)
            {
                return 0;
            }

            var maxWidth = 0;
            var viewType = 0;
            View view = null;
            var widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            var heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            for (var i = 0; i < this.Adapter.Count; i++)
            {
                var itemViewType = this.Adapter.GetItemViewType(i);
                // A row view is passed back to the adapter for reuse only while the view type
                // stays the same; a new type starts from null so the adapter builds a matching
                // view.
                if (itemViewType != viewType)
                {
                    viewType = itemViewType;
                    view = null;
                }

                view = this.Adapter.GetView(i, view, this.Parent as ViewGroup);
                if (view.LayoutParameters == null)
                {
                    // Wrap-content params give views that have none something to measure against.
                    view.LayoutParameters = new ViewGroup.LayoutParams(-2, -2);
                }

                view.Measure(widthMeasureSpec, heightMeasureSpec);
                maxWidth = Math.Max(maxWidth, view.MeasuredWidth);
            }

            var rect = new Rect();
            this.Background.GetPadding(rect);
            // E.g. a widest item of 120 px, background padding of 8 + 8 and a 40 px icon give 176
            // px; the result is also cached in measuredContentWidth.
            this.measuredContentWidth = maxWidth + rect.Left + rect.Right + (this.iconDrawable == null ? 0 : this.iconDrawable.IntrinsicWidth);
            return this.measuredContentWidth;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ItemClick -= this.OnDropDownItemClick;
                if (this.iconDrawable != null)
                {
                    this.iconDrawable.Dispose();
                    this.iconDrawable = null;
                }
            }

            base.Dispose(disposing);
        }

        public override bool EnoughToFilter()
        {
            // Always true, so the drop-down opens on an empty or unmatched text and lists every
            // item.
            return true;
        }

        private void OnDropDownItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Cleared because choosing an item closes the list, so the next touch opens it again.
            this.isDropDownShown = false;
            this.SelectedPosition = e.Position;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!this.Enabled || !this.Clickable)
            {
                // Returns without calling the base, so a disabled or non-clickable view consumes
                // no touch and opens nothing.
                return false;
            }

            // Toggles on finger up; isDropDownShown is cleared only by a second touch or an item
            // click, so the flag may not track an outside dismissal.
            if (e.Action == MotionEventActions.Up)
            {
                if (!this.isDropDownShown)
                {
                    this.ShowDropDown();
                    this.isDropDownShown = true;
                }
                else
                {
                    this.DismissDropDown();
                    this.isDropDownShown = false;
                }
            }

            return base.OnTouchEvent(e);
        }

        public void OnGlobalLayout()
        {
            // Removed first so the setup below runs only once, on the first layout.
            this.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            // Locks the maximum height to the first laid-out height.
            this.SetMaxHeight(this.Height);
            // The icon is a square of Height × iconScale, truncated: a height of 48 and a scale of
            // 0.9 give 43 px.
            var bitmap = Android.Graphics.Bitmap.CreateScaledBitmap(BitmapFactory.DecodeResource(this.Context.Resources, Resource.Drawable.ic_dropdown), (int)(this.Height * this.iconScale), (int)(this.Height * this.iconScale), false);
            this.iconDrawable = new BitmapDrawable(this.Resources, bitmap);
            // Moving the list up by one view height makes it open over the field rather than below
            // it.
            this.DropDownVerticalOffset = this.DropDownVerticalOffset - this.Height;
            if (this.showIcon)
            {
                this.SetCompoundDrawablesWithIntrinsicBounds(null, null, this.iconDrawable, null);
            }

            if (!(this.Adapter is SpinnerAdapter adapter))
            {
                return;
            }

            // Carries a selection made before the adapter was attached or before the first layout
            // into the adapter, so its checked row matches.
            adapter.SelectedPosition = this.SelectedPosition;
        }

        private void UpdateIcon()
        {
            if (this.showIcon)
            {
                this.SetCompoundDrawablesWithIntrinsicBounds(null, null, this.iconDrawable, null);
            }
            else
            {
                this.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
            }
        }
    }
}
