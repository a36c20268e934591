namespace App.Claims;

/// <summary>
/// The other version's status body (PushJobHandler) is the running status hub's OperationResult2.
/// </summary>
internal sealed partial class ServiceResponse
{
    public static implicit operator OperationResult2(ServiceResponse response) => new OperationResult2
    {
        Action = response.Action, Result = response.Result, StatusDetail = response.StatusDetail,
        MessageCorrelationId = response.MessageCorrelationId, MessageCategoryTag = response.MessageCategoryTag,
        CreatedDate = response.CreatedDateTime, Description = response.Description, Data = response.Data,
    };
}
