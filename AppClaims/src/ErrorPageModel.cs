/*
 * Settings for an error screen: title and body text, analytics identifiers and which buttons to
 * show.
 */
namespace App.Claims {
  internal sealed class ErrorPageModel {
    /// <summary>
    /// Until set, the contact button is visible and the source page is ContentType.Pdf.
    /// </summary>
    private bool showContactUsButton = true;
    private ContentType sourcePage = ContentType.Pdf;
    public string MessageTitle {get;set;}
    public string MessageBody {get;set;}
    public string AnalyticsPageId {get;set;}
    public string ContactUsAnalyticsEvent {get;set;}

    public bool ShowContactUsButton {
      get { return showContactUsButton; }
      set { showContactUsButton = value; }
    }

    public bool HasCloseOrBackButton {get;set;}
    public string AnalyticsErrorMessage {get;set;}

    public ContentType SourcePage {
      get { return sourcePage; }
      set { sourcePage = value; }
    }
  }
}
