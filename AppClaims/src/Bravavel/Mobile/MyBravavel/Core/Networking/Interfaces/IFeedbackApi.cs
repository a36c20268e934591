/*
 * POSTs a survey request as JSON and returns the reply body as raw text.
 */
using App.Claims;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  public interface IFeedbackApi : IBffApiClientInterface
  {
    [Post("/api/system/GetObvetraToken")]
    Task<string> GetTokenAsync([Body] SurveyRequest surveyType, CancellationToken token);
  }
}
