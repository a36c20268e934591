/*
 * Shows snackbars on the main thread through one lazily created SnackbarService, first cancelling
 * any pending timed dismissal. Clickable snackbars in the Error style also start a background
 * timer that dismisses them after the given delay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class AndroidDialogService
    {
        /// <summary>
        /// Created on first use; the field stays null until then, and the dismiss methods check
        /// that field.
        /// </summary>
        private SnackbarService SnackBar => snackBar ??= new SnackbarService();

        private void ShowSnackBar(string message, int duration, System.Action actionAction, string actionTitle, System.Action actionAction1, bool dismissIfNavigate)
        {
            // Cancels the timer of an earlier error snackbar so that timer cannot dismiss this new
            // message.
            snackBarCancellation?.Cancel();

            mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
            {
                SnackBar.ShowMessage(message, actionTitle, duration, actionAction1, actionAction, dismissIfNavigate);
                SnackBar.ShowIfEnabled();
            });
        }

        private void InternalShowSnackBarWithClick(string fulltext, string clickableText, System.Action onClickAction, SnackBarStyle style, TimeSpan duration, string actionTitle = null, System.Action actionAction = null, bool dismissIfNavigate = false)
        {
            snackBarCancellation?.Cancel();

            var snackBarDuration = GetDuration(style);

            mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
            {
                SnackBar.ShowMessageWithDetail(fulltext, clickableText, actionTitle, snackBarDuration, onClickAction, actionAction, dismissIfNavigate);
                SnackBar.ShowIfEnabled();
            });

            if (style != SnackBarStyle.Error)
            {
                return;
            }

            snackBarCancellation = new CancellationTokenSource();

            // Cancelling the token before the delay ends makes Task.Delay throw, so
            // DismissSnackBar is skipped. Passing fulltext means a later snackbar with different
            // text is left showing.
            Task.Run(async () =>
            {
                await Task.Delay(duration, snackBarCancellation.Token);
                DismissSnackBar(fulltext);
            }, snackBarCancellation.Token);
        }

        private int GetDuration(SnackBarStyle style)
        {
            // Maps a style to the integer duration handed to SnackbarService: the default style
            // gives 0, Success gives -1 and any other style gives -2.
            if (style == default(SnackBarStyle))
            {
                return 0;
            }

            return style == SnackBarStyle.Success ? -1 : -2;
        }
    }
}
