namespace App.Claims
{
    using System.Threading.Tasks;

    /// <summary>
    /// The other version's three-argument form of <see cref="IDialogService.ShowMessage(string, string, string, System.Action)"/>:
    /// a message, its title and the button text, with nothing to run on close.
    /// </summary>
    internal static class DialogServiceForms
    {
        public static Task ShowMessage(this IDialogService dialogService, string message, string title, string buttonText)
            => dialogService.ShowMessage(message, title, buttonText, null);
    }
}
