/*
 * Gives the info tip a second set of names: two global aliases, a host interface that adds nothing
 * to ICardHost, DismissTip forwarding to HideTip, and BackgroundSpec members that map positions
 * and alignments onto its own edge and side values.
 */
global using CoverTipController = App.Claims.CardActionHandler;
global using CoverInfoPopup = App.Claims.BackgroundSpec;

namespace App.Claims
{
    using Android.Content;
    using Android.Views;

    /// <summary>
    /// The other version's names of the info tip (CoverTipController, CoverInfoPopup).
    /// </summary>
    public sealed partial class CardActionHandler
    {
        public interface ICoverTipHost : ICardHost
        {
        }

        public void DismissTip(View anchorView) => this.HideTip(anchorView);
    }

    public sealed partial class BackgroundSpec
    {
        /// <summary>
        /// Above maps to the top edge, and every other position, Below included, maps to the bottom
        /// edge.
        /// </summary>
        public BackgroundSpec(Context context, View anchorView, View parentView, string message, CoverInfoPosition position)
            : this(context, anchorView, parentView, message, position == CoverInfoPosition.Above ? BackgroundEdge.Top : BackgroundEdge.Bottom)
        {
        }

        public enum CoverInfoPosition
        {
            Above,
            Below,
        }

        public enum CoverInfoAlignment
        {
            Center,
            Start,
            End,
        }

        public CoverInfoAlignment ArrowAlignment
        {
            // The casts go by underlying number both ways, so Center, Start and End stand for
            // whichever BackgroundSide values hold 0, 1 and 2.
            get => (CoverInfoAlignment)this.Side;
            set => this.Side = (BackgroundSide)value;
        }

        public string TipText => this.Message;
    }
}
