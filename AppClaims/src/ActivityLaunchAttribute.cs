namespace App.Claims
{
    using System;
    using Android.Content;

    /// <summary>
    /// Control the navigation of the application using this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityLaunchAttribute : Attribute
    {
        /// <summary>
        /// Flags are fixed when the attribute is applied to a class and cannot be changed
        /// afterwards.
        /// </summary>
        public ActivityLaunchAttribute(ActivityFlags flags) => Flags = flags;
        public ActivityFlags Flags { get; private set; }
    }
}
