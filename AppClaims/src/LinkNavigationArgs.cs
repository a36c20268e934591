/*
 * Carries a URL, a callback that takes a bool, and a tapped flag between pieces of link-handling
 * code; all three are plain read-write properties with no validation.
 */
using System;

namespace App.Claims
{
    public sealed class LinkNavigationArgs
    {
        private string url;
        private Action<bool> callback;
        private bool isLinkTapped;

        public string Url
        {
            get => url;
            set => url = value;
        }

        public Action<bool> Callback
        {
            get => callback;
            set => callback = value;
        }

        public bool IsLinkTapped
        {
            get => isLinkTapped;
            set => isLinkTapped = value;
        }
    }
}
