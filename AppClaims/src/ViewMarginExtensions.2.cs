using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// Contains extension methods for Android Views.
    /// </summary>
    public static class ViewMarginExtensions
    {
        /// <summary>
        /// Gets the top margin of the View.
        /// </summary>
        /// <param name="view">The view whose top margin to be requested.</param>
        /// <returns>The top margin of the view.</returns>
        public static float GetTopMargin(this View view)
        {
            // Views whose layout parameters carry no margins report 0 rather than failing; the int
            // margin is widened to float.
            var viewLayout = view.LayoutParameters as ViewGroup.MarginLayoutParams;

            if (viewLayout == null)
            {
                return 0;
            }

            return viewLayout.TopMargin;
        }

        /// <summary>
        /// Gets the bottom margin of the View.
        /// </summary>
        /// <param name="view">The view whose bottom margin to be requested.</param>
        /// <returns>The bottom margin of the view.</returns>
        public static float GetBottomMargin(this View view)
        {
            var viewLayout = view.LayoutParameters as ViewGroup.MarginLayoutParams;

            if (viewLayout == null)
            {
                return 0;
            }

            return viewLayout.BottomMargin;
        }

        /// <summary>
        /// Gets the left margin of the View.
        /// </summary>
        /// <param name="view">The view whose left margin to be requested.</param>
        /// <returns>The left margin of the view.</returns>
        public static float GetLeftMargin(this View view)
        {
            var viewLayout = view.LayoutParameters as ViewGroup.MarginLayoutParams;

            if (viewLayout == null)
            {
                return 0;
            }

            return viewLayout.LeftMargin;
        }

        /// <summary>
        /// Gets the right margin of the View.
        /// </summary>
        /// <param name="view">The view whose right margin to be requested.</param>
        /// <returns>The right margin of the view.</returns>
        public static float GetRightMargin(this View view)
        {
            var viewLayout = view.LayoutParameters as ViewGroup.MarginLayoutParams;

            if (viewLayout == null)
            {
                return 0;
            }

            return viewLayout.RightMargin;
        }

        /// <summary>
        /// Gets the start margin of the View.
        /// </summary>
        /// <param name="view">The view whose start margin to be requested.</param>
        /// <returns>The start margin of the view.</returns>
        public static float GetStartMargin(this View view)
        {
            // Start follows layout direction, so in right-to-left layouts it equals the right
            // margin.
            var viewLayout = view.LayoutParameters as ViewGroup.MarginLayoutParams;
            if (viewLayout != null)
            {
                return viewLayout.MarginStart;
            }

            return 0;
        }

        /// <summary>
        /// Gets the end margin of the View.
        /// </summary>
        /// <param name="view">The view whose end margin to be requested.</param>
        /// <returns>The end margin of the view.</returns>
        public static float GetEndMargin(this View view)
        {
            var viewLayout = view.LayoutParameters as ViewGroup.MarginLayoutParams;
            if (viewLayout != null)
            {
                return viewLayout.MarginEnd;
            }

            return 0;
        }

        /// <summary>
        /// Replaces the view with a new View inside its parent ViewGroup.
        /// </summary>
        /// <param name="view">View to be replaced.</param>
        /// <param name="newView">New View to be replaced with.</param>
        public static void ReplaceView(View view, View newView)
        {
            if (view.Parent is ViewGroup parentGroup)
            {
                // The new view takes the old one's index, keeping sibling order; with no parent
                // nothing happens and newView is not added anywhere.
                var index = parentGroup.IndexOfChild(view);
                parentGroup.RemoveViewAt(index);
                parentGroup.AddView(newView, index);
            }
        }

        /// <summary>
        /// Lets the View be dragged by touch.
        /// </summary>
        /// <param name="view">View on which the action should be performed.</param>
        /// <param name="option">Edge the view snaps to.</param>
        /// <param name="perform">Whether the view moves instantly.</param>
        public static void EnableDrag(this View view, Edge option = Edge.Top, bool perform = true)
        {
            if (view == null)
            {
                return;
            }

            // Limits come from the view's current start and top margins, so margins must be set
            // before drag is enabled; the top margin is used as the bottom limit.
            TouchDragListener.DragState dragState = new TouchDragListener.DragState
            {
                StartX = 0,
                StartY = 0,
                OffsetX = 0,
                OffsetY = 0,
                LeftLimit = view.GetStartMargin(),
                BottomLimit = view.GetTopMargin(),
                InstantMove = perform,
                SnapMode = option,
            };

            // This replaces any touch listener the view already had.
            view.SetOnTouchListener(new TouchDragListener(view, dragState));
        }

        /// <summary>
        /// Removes the drag behaviour from the View.
        /// </summary>
        /// <param name="view">View on which the action should be performed.</param>
        public static void DisableDrag(this View view)
        {
            if (view == null)
            {
                return;
            }

            // Clears every touch listener on the view, not just the drag one.
            view.SetOnTouchListener(null);
        }
    }
}
