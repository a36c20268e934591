/*
 * Immutable pair of a RowDescriptor and a display title, both fixed at construction and exposed
 * read-only.
 */
namespace App.Claims
{
    public sealed class GridColumn
    {
        private readonly string title;
        private readonly RowDescriptor rowType;

        /// <summary>
        /// Neither argument is checked, so a null rowType or title is stored and returned
        /// unchanged.
        /// </summary>
        public GridColumn(RowDescriptor rowType, string title)
        {
            this.rowType = rowType;
            this.title = title;
        }

        public string Title
        {
            get
            {
                return title;
            }
        }

        public RowDescriptor RowType
        {
            get
            {
                return rowType;
            }
        }
    }
}
