using System.Collections.ObjectModel;
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    /// <summary>
    /// RedirectSection class
    /// </summary>
    public sealed class RedirectSection
		: ISectionedList<RedirectItem>
	{
        /// <summary>
        /// Title, type and icon are fixed at construction; only the row list can change afterwards.
        /// </summary>
        private readonly string title;
        private readonly RedirectSectionTypes sectionType;
        private readonly FormStep icon;
        /// <summary>
        /// Created once and never replaced, so observers bound to Rows keep seeing the same
        /// collection as entries are added or removed.
        /// </summary>
        private readonly ObservableCollection<RedirectItem> rows = new ObservableCollection<RedirectItem>();

        /// <summary>
        /// The constructor for <see cref="RedirectSection" />.
        /// </summary>
        /// <param name="title">The section title</param>
        /// <param name="sectionType">The section type</param>
        /// <param name="icon">The section icon</param>
        public RedirectSection(string title, RedirectSectionTypes sectionType, FormStep icon)
		{
			// Arguments are stored as given with no null checks, so a null title or icon passes
			// straight through to the getters.
			this.title = title;
			this.sectionType = sectionType;
			this.icon = icon;
		}

        /// <summary>
        /// property Title
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
        }

        /// <summary>
        /// property <see cref="HasHeader" />. Returns whether the section has a header.
        /// </summary>
        public bool HasHeader
        {
            // Always true, so every section shows a header, even one with an empty title or no
            // rows.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// property Rows
        /// </summary>
        public ObservableCollection<RedirectItem> Rows
        {
            get
            {
                return this.rows;
            }
        }

        /// <summary>
        /// property SectionType
        /// </summary>
        public RedirectSectionTypes SectionType
        {
            get
            {
                return sectionType;
            }
        }

        /// <summary>
        /// property Icon
        /// </summary>
        public FormStep Icon
        {
            get
            {
                return this.icon;
            }
        }
    }
}
