namespace App.Claims
{
    internal static class AppRoutes
    {
        public const string BlueKeyEntry = "BlueKeyEntry";
        public const string BlueKeyRegisterPolicyFor = "BlueKeyRegisterPolicyFor";
    }
}
