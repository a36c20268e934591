/*
 * Finds the nearest BravavelCentre asynchronously, with or without a CancellationToken. It also
 * exposes a Position and a centre as properties and is disposable.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface INearestBranchService
        : IDisposable
    {
        Position LastKnownLocation { get; }

        BravavelCentre LastFoundNearestCentre { get; }

        Task<BravavelCentre> FindNearestBranchAsync();

        Task<BravavelCentre> FindNearestBranchAsync(CancellationToken cancellationToken);
    }
}
