/*
 * One named service setting with a description, an opt-in flag and a setting type kept as free
 * text rather than an enum.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class ServiceSetting
{
    [JsonProperty("settingName")]
    public string SettingName { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("optIn")]
    public bool OptIn { get; set; }

    [JsonProperty("settingType")]
    public string SettingType { get; set; }
}
