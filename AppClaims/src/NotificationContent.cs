/*
 * Holds the title, subtitle and body text of a notification; the JsonProperty attributes bind them
 * to the lower-case keys title, subtitle and body, and a missing key leaves its property null.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class NotificationContent
{
    private string _title;

    private string _subtitle;

    private string _body;

    [JsonProperty("title")]
    public string Title
    {
        get
        {
            return _title;
        }
        set
        {
            _title = value;
        }
    }

    [JsonProperty("subtitle")]
    public string Subtitle
    {
        get
        {
            return _subtitle;
        }
        set
        {
            _subtitle = value;
        }
    }

    [JsonProperty("body")]
    public string Body
    {
        get
        {
            return _body;
        }
        set
        {
            _body = value;
        }
    }
}
