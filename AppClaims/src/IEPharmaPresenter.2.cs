/*
 * Presents the EPharma feature through one asynchronous method.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IEPharmaPresenter
    {
        Task PresentEPharmaAsync();
    }
}
