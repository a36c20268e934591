/*
 * Gives a flexbox layout radio-group behaviour, so buttons can wrap across rows while only one
 * stays checked. When a RadioButton is added as a direct child, the hierarchy listener gives it an
 * id if it has none and attaches a shared checked-change listener. User taps reach that listener,
 * which unchecks the previous button and records the new id. Check and AddView change button
 * states in code and set passThroughListener around those changes so the listener ignores the
 * callbacks they cause. Those paths end in SetCheckedId, which stores the id and raises
 * CheckedChange.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Flexbox;

namespace App.Claims
{
    [Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/FlexboxRadioGroup")]
    public class FlexboxRadioGroup : FlexboxLayout
    {
        /// <summary>
        /// -1 means no button is checked.
        /// </summary>
        public int CheckedId { get; private set; } = -1;
        protected int CheckedItem => this.CheckedId;
        public event EventHandler<RadioGroup.CheckedChangeEventArgs> CheckedChange;
        public TextView EmptyStateView { get; set; }
        /// <summary>
        /// One instance is shared by all child buttons; it holds the group weakly so listeners
        /// attached to buttons do not keep the group alive.
        /// </summary>
        private WeakCheckedChangeListener onCheckedChangeListener;
        /// <summary>
        /// Wraps any listener set by callers, because the group keeps its own hierarchy listener
        /// installed on the base layout.
        /// </summary>
        private PassThroughHierarchyChangeListener passThroughHierarchyChangeListener;
        /// <summary>
        /// While true, the checked-change listener ignores callbacks, since they come from the
        /// group's own state changes.
        /// </summary>
        private bool passThroughListener;

        public FlexboxRadioGroup(IntPtr handle, Android.Runtime.JniHandleOwnership ownerShip) : base(handle, ownerShip)
        {
            this.InitializeRadioGroup();
        }

        public FlexboxRadioGroup(Context context, IAttributeSet attrs, int defaultStyle) : base(context, attrs, defaultStyle)
        {
            this.InitializeRadioGroup();
        }

        public FlexboxRadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.InitializeRadioGroup();
        }

        public FlexboxRadioGroup(Context context) : base(context)
        {
            this.InitializeRadioGroup();
        }

        public void ClearChecked() =>
            this.Check(-1);

        /// <summary>
        /// Stores the caller's listener in the wrapper instead of replacing it, so child setup
        /// still runs and the caller's listener is invoked afterwards.
        /// </summary>
        public override void SetOnHierarchyChangeListener(ViewGroup.IOnHierarchyChangeListener listener) =>
            this.passThroughHierarchyChangeListener.OnHierarchyChangeListener = listener;

        public override void AddView(View child)
        {
            // A button that is already checked when added becomes the selection: the previous
            // button is unchecked and the new id is recorded before the base adds the view.
            if (child is RadioButton button && button.Checked)
            {
                this.passThroughListener = true;
                if (this.CheckedId != -1)
                    this.SetCheckedStateForView(this.CheckedId, false);

                this.passThroughListener = false;
                this.SetCheckedId(button.Id);
            }

            base.AddView(child);
        }

        public void Check(int id)
        {
            // Re-checking the current id does nothing; -1 always continues, so ClearChecked still
            // raises CheckedChange with -1.
            if (id != -1 && (id == this.CheckedId))
                return;

            this.passThroughListener = true;
            if (this.CheckedId != -1)
                this.SetCheckedStateForView(this.CheckedId, false);


            // An id that does not resolve to a RadioButton changes no view, but CheckedId is still
            // set to it below.
            if (id != -1)
                this.SetCheckedStateForView(id, true);

            this.passThroughListener = false;
            this.SetCheckedId(id);
        }

        public void SetEmptyStateVisible(bool isVisible)
        {
            if (this.EmptyStateView != null)
                this.EmptyStateView.Visibility = isVisible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        protected override void Dispose(bool disposing)
        {
            // The Java-side listeners are released only on explicit disposal.
            if (disposing)
            {
                if (this.onCheckedChangeListener != null)
                {
                    this.onCheckedChangeListener.Dispose();
                    this.onCheckedChangeListener = null;
                }
                if (this.passThroughHierarchyChangeListener != null)
                {
                    this.passThroughHierarchyChangeListener.Dispose();
                    this.passThroughHierarchyChangeListener = null;
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeRadioGroup()
        {
            this.onCheckedChangeListener = new WeakCheckedChangeListener(this);
            // The wrapper is stored and registered with the base layout in one step, since this
            // class's own SetOnHierarchyChangeListener only updates the wrapper.
            base.SetOnHierarchyChangeListener(this.passThroughHierarchyChangeListener = new PassThroughHierarchyChangeListener(this));
        }

        private void SetCheckedStateForView(int viewId, bool isChecked)
        {
            // FindViewById searches descendants; ids that are missing or belong to other view
            // types are ignored.
            if (this.FindViewById(viewId) is RadioButton radioButton)
            {
                radioButton.Checked = isChecked;
            }
        }

        private void SetCheckedId(int id)
        {
            this.CheckedId = id;
            // Handlers run after CheckedId is updated, so they see the new value.
            if (this.CheckedChange == null)
                return;

            this.CheckedChange(this, new RadioGroup.CheckedChangeEventArgs(id));
        }

        public interface IOnCheckedChangeListener
        {
            void OnCheckChanged(FlexboxRadioGroup group, int checkedId);
        }

        private class WeakCheckedChangeListener : Java.Lang.Object, CompoundButton.IOnCheckedChangeListener
        {
            private readonly WeakReference<FlexboxRadioGroup> weakReference;

            public WeakCheckedChangeListener(FlexboxRadioGroup parent)
            {
                this.weakReference = new WeakReference<FlexboxRadioGroup>(parent);
            }

            public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
            {
                // Does nothing once the group has been collected.
                if (!this.weakReference.TryGetTarget(out FlexboxRadioGroup parent))
                    return;

                if (parent.passThroughListener)
                    return;

                parent.passThroughListener = true;


                // Unchecking the old button fires this listener again; the flag makes that nested
                // call return early.
                if (parent.CheckedId != -1)
                    parent.SetCheckedStateForView(parent.CheckedId, false);

                parent.passThroughListener = false;

                // The button raising the callback becomes the selection; isChecked is not
                // consulted.
                var id = buttonView.Id;
                parent.SetCheckedId(id);
            }
        }

        private class PassThroughHierarchyChangeListener : Java.Lang.Object, ViewGroup.IOnHierarchyChangeListener
        {
            public ViewGroup.IOnHierarchyChangeListener OnHierarchyChangeListener { private get; set; }
            private readonly WeakReference<FlexboxRadioGroup> weakReference;

            public PassThroughHierarchyChangeListener(FlexboxRadioGroup parent)
            {
                this.weakReference = new WeakReference<FlexboxRadioGroup>(parent);
            }

            public void OnChildViewAdded(View parent, View child)
            {
                if (!this.weakReference.TryGetTarget(out FlexboxRadioGroup group))
                    return;

                // Only direct children of this group are wired; radio buttons nested deeper are
                // left alone.
                if (child is RadioButton button && parent == group)
                {
                    var id = child.Id;

                    if (id == -1)
                    {
                        // Each button needs an id because the selection is tracked by id and
                        // looked up through FindViewById.
                        id = View.GenerateViewId();
                        child.Id = id;
                    }

                    button.SetOnCheckedChangeListener(group.onCheckedChangeListener);
                }

                this.OnHierarchyChangeListener?.OnChildViewAdded(parent, child);
            }

            public void OnChildViewRemoved(View parent, View child)
            {
                if (!this.weakReference.TryGetTarget(out FlexboxRadioGroup group))
                    return;

                if (child is RadioButton button && parent == group)
                {
                    // Detaches the group's listener so the removed button stops changing the
                    // selection.
                    button.SetOnCheckedChangeListener(null);
                }
                // The caller's listener is forwarded for every child type, but not once the group
                // has been collected.
                this.OnHierarchyChangeListener?.OnChildViewRemoved(parent, child);
            }
        }
    }
}
