using System;
using System.Threading;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.DialogService;
using Xunit;

namespace AppClaims.Tests
{
    // The popup screen's content as PopupScreenFragment asks its view model for it: the exclusions text from the app's
    // configuration under its title.
    [Collection("app")]
    public class PopupTests
    {
        private readonly AppFixture app;

        public PopupTests(AppFixture app) => this.app = app;

        [Fact]
        public void ExclusionsPopupShowsTheConfiguredExclusions()
        {
            var popup = ViewModelLocator.Instance.Resolve<PopupViewModel>();
            popup.ShowPopup(PopupScreenType.Exclusions);

            Assert.True(SpinWait.SpinUntil(() => !string.IsNullOrEmpty(popup.PopupScreenContent), TimeSpan.FromSeconds(30)));
            Assert.Equal(AppResources.PopupExclusionsTitle, popup.PopupScreenTitle);
            Assert.StartsWith("<h2>Bravavel doesn't pay benefits for the following items</h2>", popup.PopupScreenContent);
        }
    }
}
