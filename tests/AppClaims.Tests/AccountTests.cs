using System;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using CommunityToolkit.Mvvm.Messaging;
using Xunit;

namespace AppClaims.Tests
{
    // Account (route account): its button bar takes its style and titles from its layout, and back home leaves it.
    // Account management: the sign-in server's web flow (AuthenticationService) reports a finished action through the
    // messenger; AccountManagementViewModel shows its banner only for the email or mobile change it started. The web
    // flow itself goes to AccountMessages' own host, which no setting points here (README).
    [Collection("app")]
    public class AccountTests
    {
        private readonly AppFixture app;

        public AccountTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public void LayoutStyledButtonBarsSecondaryButtonGoesBackHome()
        {
            app.SignIn();
            var account = app.Run("start route=home", "wait", "start route=account", "wait", "screen");

            var home = app.Run("tap secondary_button", "wait", "screen");

            Assert.Contains("secondary_button Button \"my_account_back_to_home\"", account);
            Assert.Contains("fragment: HomeMenuFragment", home);
        }

        [Fact]
        public void FinishedEmailChangeShowsTheBannerOnlyForTheActionStarted()
        {
            var screen = ContainerBootstrap.Container.Resolve<AccountManagementViewModel>();
            var messenger = ContainerBootstrap.Container.Resolve<IMessenger>();
            screen.ApplyActionResult(AccountManageAction.UpdateEmail, false);

            messenger.Send(new AccountActionMessage(AccountManageAction.UpdateMobile));
            Assert.False(screen.ShowSuccessBanner);

            messenger.Send(new AccountActionMessage(AccountManageAction.UpdateEmail));
            Assert.True(screen.ShowSuccessBanner);
            Assert.Null(screen.StartedAction);
            messenger.Unregister<AccountActionMessage>(screen);
        }

        [Fact]
        public async Task TheExternalLoginLegCannotBeAskedForDirectly()
        {
            var account = ContainerBootstrap.Container.Resolve<IAccountManagementService>();

            await Assert.ThrowsAsync<ArgumentException>(() => account.StartAccountManagementActivityAsync(AccountManageAction.ExternalLogin));
        }
    }
}
