namespace App.Claims
{
    using System;

    /// <summary>
    /// Class of current digital card settings.
    /// </summary>
    public sealed class DigitalCardPreferences
    {
        /// <summary>
        /// Fixed at construction, so only DigitalCardUsed and DigitalSwitchChanged can change on an
        /// existing instance.
        /// </summary>
        private readonly bool hasCardPreferenceSet;
        private bool digitalCardUsed;
        private readonly bool digitalCardInstalled;
        private bool digitalSwitchChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalCardPreferences"/> class.
        /// </summary>
        /// <param name="hasCardPreferenceSet">Boolean, if true card preference has been set.</param>
        /// <param name="digitalCardUsed">Boolean, if true digital card is being used.</param>
        /// <param name="digitalCardInstalled">Boolean, if true digital card is installed.</param>
        /// <param name="digitalSwitchChanged">Boolean, if true the switch has been modified by user.</param>
        public DigitalCardPreferences(bool hasCardPreferenceSet, bool digitalCardUsed, bool digitalCardInstalled, bool digitalSwitchChanged = default)
        {
            // Stores the three state flags as given; the type applies no rule linking them, so any
            // combination is accepted.
            this.hasCardPreferenceSet = hasCardPreferenceSet;
            this.digitalCardUsed = digitalCardUsed;
            this.digitalCardInstalled = digitalCardInstalled;
            // Assigned through the property setter; the optional argument defaults to false, so
            // callers that omit it start with the switch unchanged.
            this.DigitalSwitchChanged = digitalSwitchChanged;
        }

        /// <summary>
        /// Gets a value indicating whether gets boolean value of HasCardPreferenceSet.
        /// </summary>
        public bool HasCardPreferenceSet => this.hasCardPreferenceSet;

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets boolean value of digital card used.
        /// </summary>
        public bool DigitalCardUsed
        {
            // Setting this does not touch DigitalSwitchChanged, so a caller changing the used flag
            // must set that flag itself if it matters.
            get => this.digitalCardUsed;
            set => this.digitalCardUsed = value;
        }

        /// <summary>
        /// Gets a value indicating whether gets boolean value of digital card installed.
        /// </summary>
        public bool DigitalCardInstalled => this.digitalCardInstalled;

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets boolean value of digital switch changed.
        /// </summary>
        public bool DigitalSwitchChanged
        {
            // Plain backing-field access with no validation or change notification, so bound views
            // are not told when it changes.
            get => this.digitalSwitchChanged;
            set => this.digitalSwitchChanged = value;
        }
    }
}
