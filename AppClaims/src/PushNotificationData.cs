/*
 * Describes the data payload of a push notification as Newtonsoft.Json reads and writes it: each
 * property maps to a snake_case key through JsonProperty, and the class holds no other logic. Keys
 * missing from incoming JSON leave strings null and the two flags false.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class PushNotificationData
{
    private string _hashedOid;

    private string _aiTag;

    private string _correlationId;

    private string _categoryTag;

    private bool _isSilentNotification;

    private bool _isTargetedToUser;

    private string _appRedirectToSchema;

    private string _appRedirectToData;

    private string _extraData;

    /// <summary>
    /// The property name and the JSON key differ, so renaming the property leaves the JSON
    /// unchanged while editing the attribute changes it.
    /// </summary>
    [JsonProperty("hashed_oid")]
    public string HashedOid
    {
        get
        {
            return _hashedOid;
        }
        set
        {
            _hashedOid = value;
        }
    }

    [JsonProperty("ai_tag")]
    public string AiTag
    {
        get
        {
            return _aiTag;
        }
        set
        {
            _aiTag = value;
        }
    }

    [JsonProperty("correlation_id")]
    public string CorrelationId
    {
        get
        {
            return _correlationId;
        }
        set
        {
            _correlationId = value;
        }
    }

    [JsonProperty("category_tag")]
    public string CategoryTag
    {
        get
        {
            return _categoryTag;
        }
        set
        {
            _categoryTag = value;
        }
    }

    /// <summary>
    /// Both flags default to false, so an absent is_silent_notification or is_targeted_to_user key
    /// reads the same as an explicit false.
    /// </summary>
    [JsonProperty("is_silent_notification")]
    public bool IsSilentNotification
    {
        get
        {
            return _isSilentNotification;
        }
        set
        {
            _isSilentNotification = value;
        }
    }

    [JsonProperty("is_targeted_to_user")]
    public bool IsTargetedToUser
    {
        get
        {
            return _isTargetedToUser;
        }
        set
        {
            _isTargetedToUser = value;
        }
    }

    [JsonProperty("app_redirect_to_schema")]
    public string AppRedirectToSchema
    {
        get
        {
            return _appRedirectToSchema;
        }
        set
        {
            _appRedirectToSchema = value;
        }
    }

    /// <summary>
    /// The redirect schema, redirect data and extra data are plain strings, so any structured
    /// content inside them stays text until a caller parses it.
    /// </summary>
    [JsonProperty("app_redirect_to_data")]
    public string AppRedirectToData
    {
        get
        {
            return _appRedirectToData;
        }
        set
        {
            _appRedirectToData = value;
        }
    }

    [JsonProperty("extra_data")]
    public string ExtraData
    {
        get
        {
            return _extraData;
        }
        set
        {
            _extraData = value;
        }
    }
}
