using System;
using System.Threading;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Xamarin.LivePerson.Messaging.Sdk.Api;
using Xunit;

namespace AppClaims.Tests
{
    // The chat screen's conversation through the messaging SDK stand-in. The member's JWT is a BFF request, which
    // waits after sign-in (README), so the conversation itself is not shown here.
    [Collection("app")]
    public class ChatTests
    {
        private readonly AppFixture app;

        public ChatTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public void ChatStartsTheSdkWithTheAppsAccountAndEndingItLogsOut()
        {
            var configuration = ContainerBootstrap.Container.Resolve<IConfigurationService>();
            app.Run("start route=chat", "wait");

            Assert.True(SpinWait.SpinUntil(() => LivePerson.AppId != null, TimeSpan.FromSeconds(30)));
            Assert.Equal(configuration.GetStringAsync(ConfigurationKeys.LivePersonAccountNumber).Result, LivePerson.BrandId);
            Assert.Equal(configuration.GetStringAsync(ConfigurationKeys.LivePersonApplicationId).Result, LivePerson.AppId);

            // No conversation was open to resolve, so ending it logs out of messaging before the screen is left.
            var left = new ManualResetEventSlim();
            ContainerBootstrap.Container.Resolve<ChatViewModel>().EndChatCommand.Execute(left.Set);
            Assert.True(left.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(SpinWait.SpinUntil(() => LivePerson.BrandId == null, TimeSpan.FromSeconds(30)));
        }
    }
}
