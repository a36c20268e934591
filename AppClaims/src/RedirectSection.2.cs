/*
 * Groups redirect entries into a titled section whose type and icon are fixed at construction,
 * exposing a header flag and an observable row list.
 */
namespace App.Claims
{
    using System.Collections.ObjectModel;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    
    public sealed class RedirectSection : GridBase<RedirectEntry>
    {
        private readonly string title;
        private readonly RedirectSectionTypes sectionType;
        private readonly NotificationKind icon;
        /// <summary>
        /// The collection is created empty here and is never reassigned, so callers fill it through
        /// Rows.
        /// </summary>
        private readonly ObservableCollection<RedirectEntry> rows = new();
        
        public RedirectSection(string title, RedirectSectionTypes sectionType, NotificationKind icon)
        {
            this.title = title;
            this.sectionType = sectionType;
            this.icon = icon;
        }
        
        public string Title => title;
        
        /// <summary>
        /// HasHeader and Rows use new, which hides the base members; code reading them through a
        /// GridBase&lt;RedirectEntry&gt; reference gets the base versions instead.
        /// </summary>
        public new bool HasHeader => true;
        
        public new ObservableCollection<RedirectEntry> Rows => rows;
        
        public RedirectSectionTypes SectionType => sectionType;
        
        public NotificationKind Icon => icon;
    }
}
