/*
 * Holds a page's title, link, category and last change time.
 */
namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    internal sealed class PageMetadata
    {
        public string Title { get; set; }

        public string Url { get; set; }

        public string Category { get; set; }

        public DateTime LastModified { get; set; }

        public override string ToString()
        {
            // ToString yields JSON of all four properties, not a display label.
            return JsonConvert.SerializeObject(this);
        }
    }
}
