/*
 * A layout that expands and collapses with animation, raising events around each change.
 */
namespace App.Claims
{
    public interface IExpandableLayout
    {
        /// <summary>
        /// Six plain EventHandler events, none carrying data beyond the sender.
        /// </summary>
        event System.EventHandler ExpandableLayoutAnimationStart;
        event System.EventHandler ExpandableLayoutAnimationEnd;
        event System.EventHandler PreOpen;
        event System.EventHandler PreClose;
        event System.EventHandler Opened;
        event System.EventHandler Closed;
        /// <summary>
        /// IsExpanded has a setter, so the state can be changed without calling Expand or Collapse.
        /// </summary>
        bool IsExpanded { get; set; }
        System.TimeSpan Duration { get; set; }
        Android.Widget.Orientation Orientation { get; set; }
        Android.Animation.ITimeInterpolator Interpolator { get; set; }
        void Toggle();
        /// <summary>
        /// These overloads let a single call pass its own duration and interpolator; the
        /// parameterless forms take neither.
        /// </summary>
        void Toggle(System.TimeSpan duration, Android.Animation.ITimeInterpolator interpolator);
        void Expand();
        void Expand(System.TimeSpan duration, Android.Animation.ITimeInterpolator interpolator);
        void Collapse();
        void Collapse(System.TimeSpan duration, Android.Animation.ITimeInterpolator interpolator);
    }
}
