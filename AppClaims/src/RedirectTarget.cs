/*
 * Plain mutable holder pairing a section type, a notification kind and a label.
 */
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    internal sealed class RedirectTarget
    {
        public RedirectSectionTypes SectionType;
        public NotificationKind Destination;
        public string Label;
    }
}
