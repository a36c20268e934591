/*
 * Tests feedback in two ways. Calls made through the survey service are read back from JniCallLog,
 * the record of Java calls. A feedback report sent through IContactApi is then looked up in the
 * server's store.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Xunit;

namespace AppClaims.Tests
{
    // Feedback: the survey SDK through ObvetraSurveyService into part 002's
    // binding, whose calls the JNI stand-in records; the feedback form's report as IContactApi sends it.
    [Collection("app")]
    public class FeedbackTests
    {
        private readonly AppFixture app;

        public FeedbackTests(AppFixture app) => this.app = app;

        [Fact]
        public void RatingPageParameterAndClosingReachTheSurveySdk()
        {
            var survey = ContainerBootstrap.Container.Resolve<IObvetraSurvey>();
            // The log is cleared first so only this test's calls are in it. The filter keeps the
            // survey SDK class's calls, which come in the order activity, parameter, close.
            JniCallLog.Clear();

            survey.SetCustomParameter(survey.GetPageKey(), survey.GetValueForPageRating(), false);
            survey.CloseEngagement();

            var calls = JniCallLog.Entries.Where(c => c.ClassName == "com/obvetra/digital/mobilesdk/ObvetraDigital").ToList();
            Assert.Equal(new[] { "setActivity", "setCustomParameter", "closeEngagement" }, calls.Select(c => c.Method));
            // The page key arrives as the first argument of the second call, setCustomParameter.
            Assert.Equal(survey.GetPageKey(), calls[1].Arguments[0]);
        }

        [Fact]
        public async Task ReportSentByTheFormIsKeptByTheServer()
        {
            // Feedback type and feature are sent as ints cast from enums.
            var report = new FeedbackReport { FeedbackType = (int)Direction2.First, FeedbackFeature = (int)AccidentKind.Third, Description = "The claim form was easy to fill in." };
            var sent = await ServerApi.For<IContactApi>(app).CreateFeedbackAsync(report, CancellationToken.None);

            Assert.True(sent.IsSuccessful);
            // The stored report is matched on its description and feature.
            Assert.Contains(app.Server.Store.Feedback, f => f.Report.Description == report.Description && f.Report.FeedbackFeature == report.FeedbackFeature);
        }
    }
}
