/*
 * Holds a titled grid whose Rows collection can be replaced at any time; both constructors set the
 * header flag to true, and it cannot change afterwards.
 */
using System.Collections.ObjectModel;

namespace App.Claims
{
    public sealed class GridTable : GridBase<GridColumn>
    {
        private readonly string title;
        private readonly bool hasHeader;
        /// <summary>
        /// Neither constructor sets this field, so Rows returns null until a caller assigns it.
        /// </summary>
        private ObservableCollection<GridColumn> rows;

        public GridTable(string title)
        {
            this.title = title;
            hasHeader = true;
        }

        /// <summary>
        /// Title stays null for tables built with this constructor.
        /// </summary>
        public GridTable()
        {
            hasHeader = true;
        }

        public string Title
        {
            get
            {
                return title;
            }
        }

        public bool HasHeader
        {
            get
            {
                return hasHeader;
            }
        }

        public ObservableCollection<GridColumn> Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
            }
        }
    }
}
