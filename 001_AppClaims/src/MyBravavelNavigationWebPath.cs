namespace App.Claims
{
    internal static class MyBravavelNavigationWebPath
    {
        public const string MakePayment = "MakePayment";
        public const string ManageMyPayment = "ManageMyPayment";
    }
}
