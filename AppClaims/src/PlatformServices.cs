/*
 * Holds a PushPayload and a PushAlert as plain settable properties, with no checks on assignment.
 */
namespace App.Claims
{
    public partial class PlatformServices
    {
        /// <summary>
        /// Both stay null until assigned.
        /// </summary>
        private PushPayload primaryDependency;
        private PushAlert secondaryDependency;

        public PushPayload PrimaryDependency
        {
            get => this.primaryDependency;
            set => this.primaryDependency = value;
        }

        public PushAlert SecondaryDependency
        {
            get => this.secondaryDependency;
            set => this.secondaryDependency = value;
        }
    }
}
