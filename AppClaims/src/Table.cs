/*
 * Groups Column entries under an optional title as a sectioned list; each constructor sets
 * HasHeader to true, and Title and Rows stay null until supplied.
 */
using System.Collections.ObjectModel;

namespace App.Claims
{
    public sealed class Table : ISectionedList<Column>
    {
        private readonly string title;
        private readonly bool hasHeader;
        /// <summary>
        /// Starts null and can be replaced wholesale through the Rows setter.
        /// </summary>
        private ObservableCollection<Column> rows;

        public Table(string sectionTitle)
        {
            this.title = sectionTitle;
            this.hasHeader = true;
        }

        public Table()
        {
            this.hasHeader = true;
        }

        public string Title => this.title;

        public bool HasHeader => this.hasHeader;

        public ObservableCollection<Column> Rows
        {
            get => this.rows;
            set => this.rows = value;
        }
    }
}
