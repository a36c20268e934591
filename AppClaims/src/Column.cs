/*
 * Holds an immutable pairing of a claim category and a section title, both fixed by the
 * constructor and exposed read-only.
 */
namespace App.Claims
{
    public sealed class Column
    {
        private readonly string title;
        private readonly ClaimCategory rowType;

        public Column(ClaimCategory type, string sectionTitle)
        {
            this.rowType = type;
            this.title = sectionTitle;
        }

        public string Title => this.title;

        public ClaimCategory RowType => this.rowType;
    }
}
