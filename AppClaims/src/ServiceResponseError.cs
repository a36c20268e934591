/*
 * Carries an HTTP status code, message text and service title for a service response.
 */
using System.Net;

namespace App.Claims {

  public sealed class ServiceResponseError {

    public HttpStatusCode StatusCode {get; set;}
    public string Message {get;set;}
    public string ServiceTitle {get;set;}
  }
}
