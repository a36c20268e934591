/*
 * Public snackbar entry points. Each overload checks its arguments and throws before anything is
 * queued, then hands off to the private ShowSnackBar or to InternalShowSnackBarWithClick, which
 * show the snackbar on the main thread. Style overloads turn the style into an integer duration
 * through GetDuration. TimeSpan overloads pass either milliseconds or a dismissal delay. The file
 * also shows the technical-issue dialog from string resources and dismisses the current snackbar,
 * either unconditionally or only when its text matches.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class AndroidDialogService
    {
        /// <summary>
        /// Method overloading for SnackBar
        /// </summary>
        /// <param name="message"></param>
        /// <param name="style"></param>
        /// <param name="actionTitle"></param>
        /// <param name="actionAction"></param>
        /// <param name="dismissIfNavigate"></param>
        public void ShowSnackBar(string message, SnackBarStyle style, string actionTitle = null, System.Action actionAction = null, bool dismissIfNavigate = false)
        {
            // With a null third argument this call resolves to the overload that takes a leading
            // Action, so actionAction lands in that overload's actionAction1 slot and is checked
            // against actionTitle there.
            this.ShowSnackBar(message, style, null, actionTitle, actionAction, dismissIfNavigate);
        }

        /// <summary>
        /// Show SnackBar with method overloading 
        /// </summary>
        /// <param name="message"></param>
        /// <param name="style"></param>
        /// <param name="actionAction"></param>
        /// <param name="actionTitle"></param>
        /// <param name="actionAction1"></param>
        /// <param name="dismissIfNavigate"></param>
        public void ShowSnackBar(string message, SnackBarStyle style, System.Action actionAction, string actionTitle = null, System.Action actionAction1 = null, bool dismissIfNavigate = false)
        {
            // Empty strings are rejected as well, even though the exception type names null.
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException(nameof(message));
            }

            // Only the callback in the actionAction1 slot needs a title; the leading actionAction
            // is passed on without a check.
            if (actionAction1 != null)
            {
                if (string.IsNullOrEmpty(actionTitle))
                {
                    throw new ArgumentException("If callback is specified then title is required", nameof(actionTitle));
                }
            }

            ShowSnackBar(message, GetDuration(style), actionAction, actionTitle, actionAction1, dismissIfNavigate);
        }

        /// <summary>
        /// Show SnackBar for the given duration
        /// </summary>
        /// <param name="message"></param>
        /// <param name="duration"></param>
        /// <param name="actionTitle"></param>
        /// <param name="actionAction"></param>
        /// <param name="dismissIfNavigate"></param>
        public void ShowSnackBar(string message, TimeSpan duration, string actionTitle = null, System.Action actionAction = null, bool dismissIfNavigate = false)
        {
            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (actionAction != null)
            {
                if (string.IsNullOrEmpty(actionTitle))
                {
                    throw new ArgumentException("If callback is specified then title is required", nameof(actionTitle));
                }
            }

            // Converts to whole milliseconds, so 2.5 seconds becomes 2500. A span longer than
            // int.MaxValue milliseconds (about 24.8 days) makes Convert.ToInt32 throw
            // OverflowException.
            ShowSnackBar(message, Convert.ToInt32(duration.TotalMilliseconds), null, actionTitle, actionAction, dismissIfNavigate);
        }

        /// <summary>
        /// show the clickable SnackBar overload method
        /// </summary>
        /// <param name="fulltext"></param>
        /// <param name="clickableText"></param>
        /// <param name="onClickAction"></param>
        /// <param name="style"></param>
        /// <param name="actionTitle"></param>
        /// <param name="actionAction"></param>
        /// <param name="dismissIfNavigate"></param>
        public void ShowSnackBarWithClickableText(string fulltext, string clickableText, System.Action onClickAction, SnackBarStyle style, string actionTitle = null, System.Action actionAction = null, bool dismissIfNavigate = false)
        {
            if (string.IsNullOrEmpty(fulltext))
            {
                throw new ArgumentNullException(nameof(fulltext));
            }

            if (string.IsNullOrEmpty(clickableText))
            {
                throw new ArgumentNullException(nameof(clickableText));
            }

            if (onClickAction == null)
            {
                throw new ArgumentNullException(nameof(onClickAction));
            }

            // string.Contains is ordinal and case-sensitive, so the full text "Tap Retry" with
            // clickable text "retry" is rejected.
            if (!fulltext.Contains(clickableText))
            {
                throw new ArgumentException("fulltext must contain the clickableText", nameof(clickableText));
            }

            if (actionAction != null)
            {
                if (string.IsNullOrEmpty(actionTitle))
                {
                    throw new ArgumentException("If callback is specified then title is required", nameof(actionTitle));
                }
            }

            // The delay argument is used only when style is Error, because
            // InternalShowSnackBarWithClick starts its timer for that style alone.
            InternalShowSnackBarWithClick(fulltext, clickableText, onClickAction, style, TimeSpan.MaxValue, actionTitle, actionAction, dismissIfNavigate);
        }

        /// <summary>
        /// Show the clickable error SnackBar, dismissed after the given duration
        /// </summary>
        /// <param name="fulltext"></param>
        /// <param name="clickableText"></param>
        /// <param name="onClickAction"></param>
        /// <param name="duration"></param>
        /// <param name="actionTitle"></param>
        /// <param name="actionAction"></param>
        /// <param name="dismissIfNavigate"></param>
        public void ShowSnackBarWithClickableText(string fulltext, string clickableText, System.Action onClickAction, TimeSpan duration, string actionTitle = null, System.Action actionAction = null, bool dismissIfNavigate = false)
        {
            if (string.IsNullOrEmpty(fulltext))
            {
                throw new ArgumentNullException(nameof(fulltext));
            }

            if (string.IsNullOrEmpty(clickableText))
            {
                throw new ArgumentNullException(nameof(clickableText));
            }

            if (onClickAction == null)
            {
                throw new ArgumentNullException(nameof(onClickAction));
            }

            if (!fulltext.Contains(clickableText))
            {
                throw new ArgumentException("fulltext must contain the clickableText", nameof(clickableText));
            }

            if (actionAction != null)
            {
                if (string.IsNullOrEmpty(actionTitle))
                {
                    throw new ArgumentException("If callback is specified then title is required", nameof(actionTitle));
                }
            }

            // Fixing the style to Error makes InternalShowSnackBarWithClick start the timer that
            // dismisses this text once duration has passed.
            InternalShowSnackBarWithClick(fulltext, clickableText, onClickAction, SnackBarStyle.Error, duration, actionTitle, actionAction, dismissIfNavigate);
        }

        /// <summary>
        /// Shows the technical issue message dialog
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public async Task ShowTechnicalIssuesDialogAsync(System.Action callback = null)
        {
            // Resolves the message, title and button text from Android string resources, then
            // shows a one-button dialog whose callback runs once when the dialog closes.
            await ShowMessage(GetString(TechnicalIssueMessageId), GetString(TechnicalIssueTitleId), GetString(TechnicalIssueButtonId), callback);
        }

        public void DismissSnackBar()
        {
            // Does nothing before any snackbar has been created, and nothing after Dispose.
            if (snackBar == null)
            {
                return;
            }

            // The dismissal is queued on the main thread, so it happens after this method returns.
            mainThreadDispatcher.Value.BeginInvokeOnMainThread(snackBar.Dismiss2);
        }

        public void DismissSnackBar(string message)
        {
            if (snackBar == null)
            {
                return;
            }

            // String equality is ordinal, so only a snackbar still showing exactly this text is
            // dismissed. The error timer relies on this to leave newer messages alone.
            if (snackBar.Message == message)
            {
                mainThreadDispatcher.Value.BeginInvokeOnMainThread(snackBar.Dismiss2);
            }
        }
    }
}
