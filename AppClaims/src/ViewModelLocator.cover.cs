/*
 * Adds three string keys to the locator, each equal to its name.
 */
namespace App.Claims
{
    public partial class ViewModelLocator
    {
        public const string Dashboard = "Dashboard";
        public const string OneOffPaymentForm = "OneOffPaymentForm";
        public const string Payments = "Payments";
    }
}
