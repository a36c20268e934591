namespace App.Claims
{
    /// <summary>
    /// The toolbar's close button, as the running sign-in start screen (<see cref="AuthStartFragment"/>) handles it.
    /// </summary>
    public partial class SignInIntroFragment
    {
        private void OnNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e) => Activity?.OnBackPressed();
    }
}
