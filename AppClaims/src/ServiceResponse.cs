/*
 * Response record of string fields, a creation time and a string-keyed data dictionary; it has no
 * JSON attributes and is declared partial.
 */
namespace App.Claims;

internal sealed partial class ServiceResponse
{
    public string Action { get; set; }

    public string Result { get; set; }

    public string StatusDetail { get; set; }

    public string MessageCorrelationId { get; set; }

    public string MessageCategoryTag { get; set; }

    public DateTime CreatedDateTime { get; set; }

    public string Description { get; set; }

    public Dictionary<string, string> Data { get; set; }

    public string MobileAppName { get; set; }
}
