/*
 * Implements the background job handler so that running a job in the background or the foreground
 * always throws, while both error callbacks ask for a retry.
 */
namespace App.Claims;

using System.Threading.Tasks;

/// <summary>
/// JobRunnerStub.
/// </summary>
internal sealed class JobRunnerStub : JobRunnerBase, IBackgroundJobHandler
{
    /// <inheritdoc/>
    public System.Type ContainerLookup
    {
        // Reports the base runner type, not this class, as the type to look up.
        get { return typeof(JobRunnerBase); }
    }

    /// <inheritdoc/>
    public Task OnBackgroundProcessJobAsync(System.Guid jobId, string jobType, System.Threading.CancellationToken cancellationToken)
    {
        // Every call throws a general exception, so no job routed here runs.
        throw new System.Exception("Cannot call this method of DevSettingsAndroid");
    }

    /// <inheritdoc/>
    public Task<JobErrorAction> OnBackgroundProcessJobErrorAsync(string jobType, System.Threading.CancellationToken cancellationToken)
    {
        // Completes at once with Retry for any job type, without observing the token.
        return Task.FromResult(JobErrorAction.Retry);
    }

    /// <inheritdoc/>
    public Task OnForegroundProcessJobAsync(System.Guid jobId, string jobType, System.Threading.CancellationToken cancellationToken)
    {
        // Throws on every call, like the background path.
        throw new System.Exception("Cannot call this method of DevSettingsAndroid");
    }

    /// <inheritdoc/>
    public Task<JobErrorAction> OnForegroundProcessJobErrorAsync(string jobType, System.Threading.CancellationToken cancellationToken)
    {
        // Always answers Retry, as the background error callback does.
        return Task.FromResult(JobErrorAction.Retry);
    }
}
