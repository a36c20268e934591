/*
 * Marker attribute that may be placed on any target and carries no data.
 */
namespace Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated
{
    using System;

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class PreserveAttribute : Attribute
    {
    }
}
