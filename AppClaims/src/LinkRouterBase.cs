/*
 * Maps a URL to a handler service type that implements IAccountSessionService.
 */
namespace App.Claims
{
    internal interface LinkRouterBase
    {
        void RegisterUrlHandler<TService>(string url)
            where TService : IAccountSessionService;
    }
}
