using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Math = Java.Lang.Math;

namespace App.Claims
{
    // Drop down control that emulates a spinner on top of an auto complete text view.
    [Register("bravavel/mobile/mybupa/droid/controls/dropdownspinner/DropDownSpinner")]
    public class DropDownSpinner2 : AppCompatAutoCompleteTextView, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// The arrow icon that will presented at the right of the view, if the arrow is visible.
        /// </summary>
        Drawable arrow;

        /// <summary>
        /// Specifies if the drop down is considered shown.
        /// </summary>
        bool dropDownShown;

        /// <summary>
        /// Specifies if arrow icon is shown.
        /// </summary>
        bool arrowShown = true;

        /// <summary>
        /// Current Position, default is 0
        /// </summary>
        int position;

        /// <summary>
        /// The width of the widest adapter item, including the background padding and the arrow.
        /// </summary>
        int maxWidth;

        /// <summary>
        /// The scale to be applied to the arrow icon, relative to the view height
        /// </summary>
        float arrowScale;

        /// <summary>
        /// Gets or sets the selection change event.
        /// </summary>
        /// <value>The selection changed.</value>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownSpinner2"/> class.
        /// </summary>
        /// <param name="handle">Handle.</param>
        /// <param name="transfer">Transfer.</param>
        public DropDownSpinner2(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownSpinner2"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public DropDownSpinner2(Context context) : this(context, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownSpinner2"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attrs.</param>
        public DropDownSpinner2(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownSpinner2"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attrs.</param>
        /// <param name="defStyleAttr">Def style attr.</param>
        public DropDownSpinner2(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.Init(context, attrs);
        }

        #region Properties

        /// <summary>
        /// The currently selected item's position.
        /// Might not be the desired effect for you if for instance the selection changed in the adapter
        /// data and re-triggered a filtering pass that erased/cleared the selection while the drop down doesn't
        /// display itself anymore.
        /// </summary>
        /// <value>The position.</value>
        public int SelectedPosition
        {
            // The event fires before the adapter and text are updated. Handlers reading Text still
            // see the previous item.
            get { return this.position; }
            set
            {
                this.position = value;
                if (this.SelectionChanged != null)
                {
                    this.SelectionChanged(this, new SelectionChangedEventArgs(value));
                }

                var adapter = this.Adapter as StringListAdapter;
                if (adapter != null)
                {
                    adapter.SelectedIndex = value;
                    // Throws if the value is outside the adapter's items, because the item lookup
                    // is index based.
                    this.Text = (string)adapter.GetItem(value);
                }
            }
        }

        /// <summary>
        /// Sets a value indicating whether the arrow icon is shown.
        /// </summary>
        /// <value><c>true</c> if the arrow is shown; otherwise, <c>false</c>.</value>
        public bool ShowArrow
        {
            set
            {
                // Setting the current value again does nothing. Before the arrow exists, only the
                // flag is stored, and OnGlobalLayout applies it later.
                if (this.arrowShown == value)
                {
                    return;
                }

                this.arrowShown = value;
                if (this.arrow != null)
                {
                    this.SetDrawable();
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes the view from its styled attributes.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attrs.</param>
        private void Init(Context context, IAttributeSet attrs)
        {
            using (TypedArray a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.DropDownSpinner, 0, 0))
            {
                // Falls back to 0.9 when the attribute is not set in XML.
                this.arrowScale = a.GetFloat(0, 0.9f);
                a.Recycle();
            }

            this.InputType = InputTypes.TextFlagNoSuggestions;
            // The view cannot take focus and hides the cursor, so the keyboard never opens and a
            // tap only toggles the list.
            this.Focusable = false;
            this.ItemClick += this.OnItemClick;
            this.SetCursorVisible(false);
            this.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        // <summary>
        // override ON_MEASURE, just after the drop down requests its measuring we will resize it
        // </summary>
        // <param name="width">Width.</param>
        // <param name="height">Height.</param>
        protected override void OnMeasure(int width, int height)
        {
            int w = 0;
            base.OnMeasure(width, height);
            // Only an AtMost width spec is narrowed to the widest item. Exact and unspecified
            // specs keep the base measurement and return early.
            switch (View.MeasureSpec.GetMode(width))
            {
                case MeasureSpecMode.AtMost:
                    w = this.GetDropDownContainerWidth();
                    break;
                default:
                    return;
            }

            this.SetMeasuredDimension(w, this.MeasuredHeight);
        }

        // <summary>
        // Gets the drop down width.
        // </summary>
        // <returns>The drop down width.</returns>
        private int GetDropDownContainerWidth()
        {
            View itemview = null;
            int itemType;
            int width = 0;

            // With no adapter the measured width becomes 0.
            if (this.Adapter == null)
            {
                return 0;
            }

            for (int i = 0, count = 0; i < this.Adapter.Count; ++i)
            {
                itemType = this.Adapter.GetItemViewType(i);
                // Rows are only reused while consecutive items share a view type. A different type
                // gets a fresh row, so an incompatible view is never passed back in.
                if (itemType != count)
                {
                    count = itemType;
                    itemview = null;
                }

                itemview = this.Adapter.GetView(i, itemview, this.Parent as ViewGroup);
                if (itemview.LayoutParameters == null)
                {
                    // Measure requires layout params, so unparented rows get wrap-content before
                    // being measured.
                    itemview.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                }

                itemview.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                width = Math.Max(width, itemview.MeasuredWidth);
            }

            Rect background = new Rect();
            this.Background.GetPadding(background);
            // Until OnGlobalLayout creates the arrow, no arrow width is added. A measure taken
            // before the first layout can therefore come out narrower.
            this.maxWidth = width + background.Left + background.Right + (this.arrow != null ? this.arrow.IntrinsicWidth : 0);
            return this.maxWidth;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ItemClick -= this.OnItemClick;
                if (this.arrow != null)
                {
                    this.arrow.Dispose();
                    this.arrow = null;
                }
            }

            base.Dispose(disposing);
        }

        // <summary>
        // Prevents filtering from hiding our drop down.
        // </summary>
        // <returns><c>true</c>, if to filter was enoughed, <c>false</c> otherwise.</returns>
        public override bool EnoughToFilter()
        {
            // Always true, so every text change filters and the list shows even when the field is
            // empty.
            return true;
        }

        /// <summary>
        /// ItemClick event handler.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            this.dropDownShown = false;
            this.SelectedPosition = e.Position;
        }

        // <summary>
        // Emulates a spinner by opening/closing the dropdown on click.
        // </summary>
        // <returns><c>true</c>, if touch event was ued, <c>false</c> otherwise.</returns>
        // <param name="e">The event.</param>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!this.Enabled || !this.Clickable)
            {
                return false;
            }

            // A touch release toggles the list, which mimics a spinner. The flag is only cleared
            // by item clicks and by this toggle, so a dismissal by other means can leave it set.
            if (e.Action == MotionEventActions.Up)
            {
                if (!this.dropDownShown)
                {
                    this.ShowDropDown();
                    this.dropDownShown = true;
                }
                else
                {
                    this.DismissDropDown();
                    this.dropDownShown = false;
                }
            }

            return base.OnTouchEvent(e);
        }

        // <summary>
        // The layout is complete, time to play with its size
        // </summary>
        public void OnGlobalLayout()
        {
            Bitmap arrow;
            this.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            // The offset is shifted up by the view height once, and the listener is removed first
            // so later layouts cannot shift it again. With a 120 px view, an offset of 0 becomes
            // -120.
            this.DropDownVerticalOffset -= this.Height;
            // instantiate the spinner custom arrow
            // define the arrow height based on the resizing of its original image height
            arrow = Bitmap.CreateScaledBitmap(BitmapFactory.DecodeResource(Context.Resources, 2131231118), (int)(this.Height * this.arrowScale), (int)(this.Height * this.arrowScale), false);
            this.arrow = new BitmapDrawable(this.Resources, arrow);
            // Caps the height at its first laid-out value so the compound drawable cannot make the
            // view grow taller.
            this.SetMaxHeight(this.Height);
            if (this.arrowShown)
            {
                this.SetCompoundDrawablesWithIntrinsicBounds(null, null, this.arrow, null);
            }

            // The adapter may have been attached before layout, so the checked row is synced again
            // once the view exists.
            StringListAdapter adapter = this.Adapter as StringListAdapter;
            if (adapter != null)
            {
                adapter.SelectedIndex = this.SelectedPosition;
            }
        }

        /// <summary>
        /// Sets the drawable.
        /// </summary>
        private void SetDrawable()
        {
            if (this.arrowShown)
            {
                this.SetCompoundDrawablesWithIntrinsicBounds(null, null, this.arrow, null);
                return;
            }

            this.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
        }
    }

    // <summary>
    // Drop down spinner's item click event arguments
    // </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        int position;

        // <summary>
        // Initializes a new instance of the <see cref="SelectionChangedEventArgs"/> class.
        // </summary>
        // <param name="position">Position.</param>
        public SelectionChangedEventArgs(int position)
        {
            this.SelectedPosition = position;
        }

        // <summary>
        // Gets the selected item's position.
        // </summary>
        // <value>The position.</value>
        public int SelectedPosition
        {
            get { return this.position; }
            private set { this.position = value; }
        }
    }
}
