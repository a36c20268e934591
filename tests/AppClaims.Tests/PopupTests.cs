using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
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
            var popup = ContainerBootstrap.Container.Resolve<PopupViewModel>(
                TypedParameter.From(new Lazy<IUserFeedbackService>(DispatchProxy.Create<IUserFeedbackService, Offline>)),
                TypedParameter.From(new Lazy<IConfigurationService>(DispatchProxy.Create<IConfigurationService, Offline>)));
            popup.ShowPopup(PopupScreenType.Exclusions);

            Assert.True(SpinWait.SpinUntil(() => Offline.Calls.Contains(nameof(IUserFeedbackService.DismissWaitAsync)), TimeSpan.FromSeconds(30)));
        }

        // The wait indicator's calls are recorded and done; the configuration's lookups fail as with no network.
        public class Offline : DispatchProxy
        {
            public static readonly ConcurrentQueue<string> Calls = new();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Enqueue(method.Name);
                return method.Name.EndsWith("WaitAsync") ? Task.CompletedTask : throw new HttpRequestException("offline");
            }
        }
    }
}
