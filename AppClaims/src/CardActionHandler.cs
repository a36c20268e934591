using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// Shows one info tip at a time for a card screen and tells the host when it is dismissed.
    /// </summary>
    public sealed partial class CardActionHandler
    {
        private readonly ICardHost host;

        private BackgroundSpec? shownTip;

        public CardActionHandler(ICardHost host)
        {
            this.host = host;
        }

        public interface ICardHost
        {
            void OnTipDismissed(View view, int anchorViewId, bool fromUser);
        }

        public void ShowTip(BackgroundSpec tip)
        {
            this.shownTip = tip;
        }

        public void HideTip(View anchorView)
        {
            if (this.shownTip == null)
            {
                return;
            }

            this.shownTip = null;
            this.host.OnTipDismissed(anchorView, anchorView.Id, false);
        }

        public void RestoreFocus(View view)
        {
            view.RequestFocus();
        }
    }
}
