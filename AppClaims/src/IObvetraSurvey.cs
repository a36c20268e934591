/*
 * Wraps a survey SDK. String getters supply page and function keys and values, ShowFormAsync shows
 * a form, and custom parameters can be set singly or from a dictionary, each with a persist flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IObvetraSurvey
    {
        string AlwaysOnSurveyId { get; }

        string GetFunctionKey();

        string GetFunctionValueForPaymentsPage();

        string GetPageKey();

        string GetValueForPageDirectDebit();

        string GetValueForPageOneoff();

        string GetValueForPageMain();

        string GetValueForPageDirectDebitConfirmation();

        string GetValueForPageOneoffConfirmation();

        string GetValueForPageRating();

        Task<ServiceInfo> InitialiseObvetraSdkAsync();

        /// <summary>
        /// All three parameters are optional: alerting on error defaults to true, and formId and
        /// pageName default to null.
        /// </summary>
        Task<ServiceInfo> ShowFormAsync(bool showAlertOnError = true, string formId = null, string pageName = null);

        Task VerifyIfErrorAndShowAlertAsync(ServiceInfo result);

        void CloseEngagement();

        void SetCustomParameter(string key, object value, bool persist);

        void SetCustomParameters(Dictionary<string, object> parameters, bool persist);

        void LogSurveyEvent(bool isShown, string formId);
    }
}
