/*
 * Mutable holder of a redirect section type, a target form step and a string payload.
 */
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    internal sealed class RedirectParameters
    {
        public RedirectSectionTypes SectionType;

        public FormStep Target;

        public string Payload;
    }
}
