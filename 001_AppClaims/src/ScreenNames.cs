namespace App.Claims
{
    internal static class ScreenNames
    {
        public const string Logout = "Logout";
    }
}
