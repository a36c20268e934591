/*
 * Margin readers for Android views, plus helpers that swap a view inside its parent and attach or
 * remove a drag touch listener. Each margin getter returns 0 when the view's layout parameters are
 * not MarginLayoutParams, including when they are null, and widens the int margin to float.
 * SetTouchFeedback reads the start and top margins to fill its drag configuration.
 */
using Android.Views;

namespace App.Claims
{
    public static class ViewMarginExtensions
    {
        public static float GetTopMargin(this View view)
        {
            if (!(view.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams))
            {
                return 0;
            }

            return layoutParams.TopMargin;
        }

        public static float GetBottomMargin(this View view)
        {
            if (!(view.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams))
            {
                return 0;
            }

            return layoutParams.BottomMargin;
        }

        public static float GetLeftMargin(this View view)
        {
            if (!(view.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams))
            {
                return 0;
            }

            return layoutParams.LeftMargin;
        }

        public static float GetRightMargin(this View view)
        {
            if (!(view.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams))
            {
                return 0;
            }

            return layoutParams.RightMargin;
        }

        /// <summary>
        /// MarginStart follows the layout direction, unlike LeftMargin, so in a right-to-left
        /// layout it is the right-hand margin.
        /// </summary>
        public static float GetStartMargin(this View view)
        {
            if (!(view.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams))
            {
                return 0;
            }

            return layoutParams.MarginStart;
        }

        /// <summary>
        /// Forwards to GetEndMargin with no behaviour of its own.
        /// </summary>
        public static float GetMarginEnd(this View view) => view.GetEndMargin();

        public static float GetEndMargin(this View view)
        {
            if (!(view.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams))
            {
                return 0;
            }

            return layoutParams.MarginEnd;
        }

        /// <summary>
        /// This is not an extension method. The new view takes the old view's index, so sibling
        /// order is kept. A view with no parent is left as it is.
        /// </summary>
        public static void ReplaceView(View viewToUpdate, View viewToAdd)
        {
            var parent = (ViewGroup)viewToUpdate.Parent;
            if (parent == null)
            {
                return;
            }

            var index = parent.IndexOfChild(viewToUpdate);
            // The old view is removed first, so the index still points at the freed slot when the
            // new view is inserted.
            parent.RemoveViewAt(index);
            parent.AddView(viewToAdd, index);
        }

        public static void SetTouchFeedback(this View view, ImageScaleMode scaleMode = ImageScaleMode.Fit, bool animationDisabled = true)
        {
            if (view == null)
            {
                return;
            }

            // Origin and offset start at zero. MinX and MaxY come from the view's start and top
            // margins, and scaleMode is passed on as the snap edge.
            DraggableTouchListener.DragSettings config = new DraggableTouchListener.DragSettings
            {
                OriginX = 0f,
                OriginY = 0f,
                OffsetX = 0f,
                OffsetY = 0f,
                MinX = view.GetStartMargin(),
                MaxY = view.GetTopMargin(),
                AnimationDisabled = animationDisabled,
                SnapEdge = scaleMode
            };

            view.SetOnTouchListener(new DraggableTouchListener(view, config));
        }

        public static void ClearTouchFeedback(this View view)
        {
            if (view == null)
            {
                return;
            }

            // Passing null removes whatever touch listener the view had, not only one set by
            // SetTouchFeedback.
            view.SetOnTouchListener(null);
        }
    }
}
