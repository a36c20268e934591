/*
 * Holds one redirect entry as plain mutable data: a title, a redirect URL string and two separate
 * flags, each read and written through a property over its own private field.
 */
namespace App.Claims
{
    /// <summary>
    /// RedirectItem class
    /// </summary>
    public sealed class RedirectItem
    {
        private string title;
        private string webRedirectUrl;
        private bool isGarvaRelUrl;
        private bool isGarvaRelWebSso;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string WebRedirectUrl
        {
            get { return webRedirectUrl; }
            // Stores the value as given, with no check for null, empty or malformed URLs.
            set { webRedirectUrl = value; }
        }
 
        public bool IsGarvaRelUrl
        {
            get { return isGarvaRelUrl; }
            set { isGarvaRelUrl = value; }
        }

        public bool IsGarvaRelWebSso
        {
            get { return isGarvaRelWebSso; }
            set { isGarvaRelWebSso = value; }
        }
    }
}
