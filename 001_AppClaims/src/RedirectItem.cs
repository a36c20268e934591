namespace App.Claims
{
    /// <summary>
    /// RedirectItem class
    /// </summary>
    public sealed class RedirectItem
    {
        /// <summary>
        /// Fields are plain backing stores with no validation, so null titles or addresses and both
        /// flags are accepted in any combination.
        /// </summary>
        private string lgxinmhioefp;
        private string lgxinmhioefq;
        private bool lgxinmhioefr;
        private bool lgxinmhioefs;

        public string Title
        {
            get { return lgxinmhioefp; }
            set { lgxinmhioefp = value; }
        }

        public string WebRedirectUrl
        {
            get { return lgxinmhioefq; }
            set { lgxinmhioefq = value; }
        }
 
        public bool IsGarvaRelUrl
        {
            get { return lgxinmhioefr; }
            set { lgxinmhioefr = value; }
        }

        public bool IsGarvaRelWebSso
        {
            get { return lgxinmhioefs; }
            set { lgxinmhioefs = value; }
        }
    }
}
