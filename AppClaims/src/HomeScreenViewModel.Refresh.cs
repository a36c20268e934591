/*
 * Refreshing the home screen here only stops the hospital service's location listening, and it
 * does so while holding coverLock so it cannot overlap other work that takes the same lock.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Home screen view model.
    /// </summary>
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        public async Task RefreshAsync()
        {
            try
            {
                await this.coverLock.WaitAsync();
                await this.HospitalServiceLazy.Value.StopListeningForLocationAsync().ConfigureAwait(false);
            }
            finally
            {
                this.coverLock.Release();
            }
        }
    }
}
