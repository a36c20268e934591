using System;
using Android.Animation;
using Android.Widget;

namespace App.Claims
{
    /// <summary>
    /// Layout that can be expanded and collapsed.
    /// </summary>
    public interface IExpandableLayout
    {
        /// <summary>
        /// Raised when the animation starts.
        /// </summary>
        event EventHandler ExpandableLayoutAnimationStart;

        /// <summary>
        /// Raised when the animation ends.
        /// </summary>
        event EventHandler ExpandableLayoutAnimationEnd;

        /// <summary>
        /// Raised before opening.
        /// </summary>
        event EventHandler PreOpen;

        /// <summary>
        /// Raised before closing.
        /// </summary>
        event EventHandler PreClose;

        /// <summary>
        /// Raised when opened.
        /// </summary>
        event EventHandler Opened;

        /// <summary>
        /// Raised when closed.
        /// </summary>
        event EventHandler Closed;

        /// <summary>
        /// Gets or sets a value indicating whether the layout is expanded.
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets the animation duration.
        /// </summary>
        TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        Orientation Orientation { get; set; }

        /// <summary>
        /// Gets or sets the interpolator.
        /// </summary>
        ITimeInterpolator Interpolator { get; set; }

        /// <summary>
        /// Toggles the layout.
        /// </summary>
        void Toggle();

        /// <summary>
        /// Toggles the layout.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <param name="interpolator">The interpolator.</param>
        void Toggle(TimeSpan duration, ITimeInterpolator interpolator);

        /// <summary>
        /// Expands the layout.
        /// </summary>
        void Expand();

        /// <summary>
        /// Expands the layout.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <param name="interpolator">The interpolator.</param>
        void Expand(TimeSpan duration, ITimeInterpolator interpolator);

        /// <summary>
        /// Collapses the layout.
        /// </summary>
        void Collapse();

        /// <summary>
        /// Collapses the layout.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <param name="interpolator">The interpolator.</param>
        void Collapse(TimeSpan duration, ITimeInterpolator interpolator);
    }
}
