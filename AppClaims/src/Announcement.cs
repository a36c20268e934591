/*
 * Plain data for an announcement: id, title, message body and expiry date.
 */
using System;

namespace App.Claims {

  internal sealed class Announcement {

    public string Id {get;set;}
    public string Title {get;set;}
    public string MessageBody {get;set;}
    public DateTime ExpiryDate {get;set;}
  }
}
