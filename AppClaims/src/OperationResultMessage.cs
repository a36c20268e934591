/*
 * Immutable success-or-failure payload with an optional message; the constructor is private, so
 * instances come only from the three factory methods.
 */
namespace App.Claims;

public class OperationResultMessage : PayloadHolder
{
    private readonly bool isSuccess;
    private readonly string? message;

    private OperationResultMessage(bool isSuccess, string? message)
    {
        this.isSuccess = isSuccess;
        this.message = message;
    }

    public bool IsSuccess => this.isSuccess;

    public string? Message => this.message;

    public static OperationResultMessage Success(string message)
    {
        return new OperationResultMessage(true, message);
    }

    public static OperationResultMessage Failure(string message)
    {
        return new OperationResultMessage(false, message);
    }

    /// <summary>
    /// Failure whose Message is null, unlike Failure, which takes a message.
    /// </summary>
    public static OperationResultMessage EmptyFailure()
    {
        return new OperationResultMessage(false, null);
    }
}
