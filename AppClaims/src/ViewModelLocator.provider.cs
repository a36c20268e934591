/*
 * Adds two locator keys whose values equal their own names.
 */
namespace App.Claims
{
    public partial class ViewModelLocator
    {
        public const string CloseProvider = "CloseProvider";
        public const string FindProviderDetails = "FindProviderDetails";
    }
}
