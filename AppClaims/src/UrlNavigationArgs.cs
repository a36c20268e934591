/*
 * Carries the current page address, requested address and main-frame flag to a navigation filter.
 */
using System;

namespace App.Claims
{
    public class UrlNavigationArgs
    {
        public Uri PageUrl { get; set; }

        public Uri RequestUrl { get; set; }

        public bool IsMainFrame { get; set; }
    }
}
