/*
 * Checks two paths out of the running app. Opening the onboarding route should produce a Tealium
 * track call, which is read from the JNI call log. A push whose silent flag is "perhaps" should
 * produce a crash report with one attachment. Both logs keep growing across the process, so each
 * test notes the count first and reads only the entries added after it.
 */
using System.Linq;
using Android.Runtime;
using App.Claims;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xunit;

namespace AppClaims.Tests
{
    // Analytics through IAnalyticsService (TealiumPlatformService) into part 003's binding, read on the JNI recorder;
    // handled errors through IExceptionLogger to the crash service.
    [Collection("app")]
    public class AnalyticsTests
    {
        private readonly AppFixture app;

        public AnalyticsTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public void OnboardingPageViewReachesTheSdksTrackCall()
        {
            var before = JniCallLog.Entries.Count;
            app.Run("start route=onboarding", "wait");

            var tracked = JniCallLog.Entries.Skip(before)
                .Where(c => c.ClassName == "com/tealium/core/Tealium" && c.Method == "track")
                .Select(c => c.Arguments.Single()?.ToString());
            // The test passes if any recorded track argument starts with "view ", the page name
            // and an opening brace, and also holds the key=value pair.
            Assert.Contains(tracked, t => t.StartsWith("view " + StringTable2.Text006 + " {") && t.Contains(StringTable.Text044 + "=" + StringTable2.Text007));
        }

        [Fact]
        public void HandledErrorGoesToTheCrashServiceWithItsAttachment()
        {
            var before = Crashes.Reports.Count;
            // The test expects the non-boolean silent flag to make the app's JSON handling fail,
            // as asserted below.
            app.Run("push title=Bad body=Payload is_silent_notification=perhaps", "wait");

            // Single throws unless exactly one JsonException report was added since the count was
            // taken.
            var report = Crashes.Reports.Skip(before).Single(r => r.Exception is JsonException);
            Assert.Equal("exception_data.txt", report.Attachments.Single().FileName);
        }
    }
}
