namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;

    /// <summary>
    /// Account manage request.
    /// </summary>
    internal sealed class AccountManageRequest
    {
        /// <summary>
        /// Manage mode.
        /// </summary>
        public enum ManageMode
        {
            /// <summary>
            /// Primary is zero, so a request whose mode is never set is treated as Primary;
            /// renumbering changes what unset requests mean.
            /// </summary>
            Primary = 0,

            Secondary = 1,
        }

        /// <summary>
        /// Gets or sets the manage action.
        /// </summary>
        public AccountManageAction ManageAction { get; set; }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        public ManageMode Mode { get; set; }
    }
}
