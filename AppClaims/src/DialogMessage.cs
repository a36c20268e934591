/*
 * Immutable data for a dialog: a required title, an optional body, and an optional link that
 * carries its own accessibility hint and click action.
 */
namespace App.Claims
{
    public sealed class DialogMessage
    {
        private readonly string title;
        private readonly string? body;
        private readonly string? accessibilityHint;
        private readonly string? clickableLink;
        private readonly ActionCommand? clickWeakAction;

        public DialogMessage(
            string title,
            string? body,
            string? clickableLink = null,
            Action? clickAction = null,
            string? linkSpecificAudioDescription = null)
        {
            this.title = title;
            this.body = body;
            // The constructor's linkSpecificAudioDescription argument is what the
            // AccessibilityHint property returns.
            this.accessibilityHint = linkSpecificAudioDescription;
            this.clickableLink = clickableLink;

            // The action is wrapped in an ActionCommand only when one is given, so ClickWeakAction
            // stays null for dialogs without a click handler.
            if (clickAction is not null)
            {
                this.clickWeakAction = new ActionCommand(clickAction, false);
            }
        }

        public string Title
        {
            get { return this.title; }
        }

        public string? Body
        {
            get { return this.body; }
        }

        public string? AccessibilityHint
        {
            get { return this.accessibilityHint; }
        }

        public string? ClickableLink
        {
            get { return this.clickableLink; }
        }

        public ActionCommand? ClickWeakAction
        {
            get { return this.clickWeakAction; }
        }
    }
}
