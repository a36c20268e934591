namespace App.Claims
{
    /// <summary>
    /// The other version's names (PermissionAwareActivity.2.cs) of the pending page, the staged page,
    /// the pending permission flag and the back press on the main thread.
    /// </summary>
    public abstract partial class PermissionAwareActivity
    {
        internal string PendingResult
        {
            get => this.PendingPageName;
            set => this.PendingPageName = value;
        }

        internal static string StagedPendingResult
        {
            get => StagedPageName;
            set => StagedPageName = value;
        }

        public static bool IsPermissionFlowActive => PermissionsPending;

        public static void GoBackOnUiThread() => BackPressOnUiThread();
    }
}
