/*
 * Reads licence text from a raw resource of the current activity and returns it as an already
 * completed task.
 */
using IO = System.IO;

using Microsoft.Maui.ApplicationModel;

using System.Threading.Tasks;

namespace App.Claims
{
    public class LicenceProvider : TermsAndConditionsProvider
    {
        public override string DigitalCardsTermsAndConditions => string.Empty;

        public override Task<string> GetLicencesAsync()
        {
            var context = Platform.CurrentActivity;

            if (context != null)
            {
                // The whole resource is read synchronously, and the stream and reader are disposed
                // before the task is returned.
                using (IO.Stream stream = context.Resources.OpenRawResource(2131886108))
                using (IO.StreamReader reader = new IO.StreamReader(stream))
                {
                    return Task.FromResult(reader.ReadToEnd());
                }
            }

            // With no current activity the caller gets a null Task, not a task holding null, so it
            // must check before awaiting.
            return null;
        }
    }
}
