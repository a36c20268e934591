namespace App.Claims
{
    using Android.App;
    using Android.Views;
    using Bravavel.Mobile.MyBravavel.Shared.Resx;

    /// <summary>
    /// Accessibility extension methods for <see cref="View"/>.
    /// </summary>
    public static class ViewExtensions
    {
        private const int ButtonTextId = 2131951779;
        private const int HintTextId = 2131951780;
        private const int EnabledTextId = 2131951781;
        private const int DisabledTextId = 2131951782;

        /// <summary>
        /// Sets the view's accessibility label with the specified button name.
        /// </summary>
        /// <param name="view">The view being modified.</param>
        /// <param name="name">The button name.</param>
        /// <param name="isEnabled">Whether the button is enabled or not.</param>
        /// <param name="additionalDescriptionText">Optional additional description text for actionable items which don't orignate from a traditional button type.</param>
        public static void SetAccessibilityLabel(this View view, string name, bool isEnabled, string additionalDescriptionText = "")
        {
            // The state word is read from string resources by id, so it follows the device locale.
            var buttonState = isEnabled ? Application.Context.GetString(EnabledTextId) : Application.Context.GetString(DisabledTextId);
            // The parts are joined with the shared comma constant so screen readers pause between
            // them. An empty additionalDescriptionText still leaves a trailing separator.
            var contentDescription = $"{name} {AccessibilityConstants.Comma} {Application.Context.GetString(ButtonTextId)} {AccessibilityConstants.Comma} {buttonState} {AccessibilityConstants.Comma} {Application.Context.GetString(HintTextId)} {AccessibilityConstants.Comma} {additionalDescriptionText}";
            view.ContentDescription = contentDescription;
        }
    }
}
