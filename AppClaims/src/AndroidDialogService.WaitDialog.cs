/*
 * Pairs an alert dialog with the task source that receives that dialog's result.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class AndroidDialogService
    {
        private struct WaitDialog
        {
            public AndroidX.AppCompat.App.AlertDialog Dialog { get; set; }

            public TaskCompletionSource<bool> TaskCompletionSource { get; set; }
        }
    }
}
