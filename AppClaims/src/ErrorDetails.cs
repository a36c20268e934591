/*
 * Pairs a Toggle error type with a hashed identifier string.
 */
namespace App.Claims {
  internal sealed class ErrorDetails {
    public Toggle ErrorType {get;set;}
    public string HashedId {get;set;}
  }
}
