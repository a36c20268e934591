/*
 * Holds one redirect row as a mutable record: a title, a web URL and two flags, each kept in a
 * private field and read or written through a property with no checks.
 */
namespace App.Claims
{
    /// <summary>
    /// Sealed and without a constructor of its own, so a new entry starts with null strings and
    /// both flags false until a caller sets them.
    /// </summary>
    public sealed class RedirectEntry
    {
        private string title;
        private string webRedirectUrl;
        private bool isMyBravavelUrl;
        private bool isMyBravavelWebSso;
        
        public string Title
        {
            get
            {
                return title;
                
            }
            set
            {
                title = value;
                
            }
        }
        public string WebRedirectUrl
        {
            get
            {
                return webRedirectUrl;
            }
            set
            {
                webRedirectUrl = value;
            }
        }
        public bool IsMyBravavelUrl
        {
            get
            {
                return isMyBravavelUrl;
                
            }
            set
            {
                isMyBravavelUrl = value;
            }
        }
        public bool IsMyBravavelWebSso
        {
            get
            {
                return isMyBravavelWebSso;
            }
            set
            {
                isMyBravavelWebSso = value;
            }
        }
    }
}
