/*
 * Page keys for AutonomousModel and for the contact-support page.
 */
namespace App.Claims
{
    internal static class Pages
    {
        public const string AutonomousModel = "AutonomousModel";
        public const string Contact = "contact-support";
    }
}
