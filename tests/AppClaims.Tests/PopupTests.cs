using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading;
using App.Claims;
using Autofac;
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

        [Fact]
        public void PopupDismissesItsWaitWhenTheConfigurationLookupFails()
        {
            // The wait indicator's calls are recorded and done; the configuration's lookups fail as with no network.
            var calls = new ConcurrentQueue<string>();
            var popup = ContainerBootstrap.Container.Resolve<PopupViewModel>(
                TypedParameter.From(new Lazy<IUserFeedbackService>(() => Fake.Of<IUserFeedbackService>((name, _) => calls.Enqueue(name)))),
                TypedParameter.From(new Lazy<IConfigurationService>(() => Fake.Of<IConfigurationService>((_, _) => throw new HttpRequestException("offline")))));
            popup.ShowPopup(PopupScreenType.Exclusions);

            Assert.True(SpinWait.SpinUntil(() => calls.Contains(nameof(IUserFeedbackService.DismissWaitAsync)), TimeSpan.FromSeconds(30)));
        }
    }
}
