using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public abstract class ViewModelBase : MessengerViewModelBase, IDisposable
    {
        protected ViewModelBase()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace App.Claims
{
    /// <summary>
    /// The other version's generic view model base, on <see cref="MessengerViewModel"/>: the type
    /// argument is the deriving view model.
    /// </summary>
    public abstract class ViewModelBase<TViewModel> : MessengerViewModel, IDisposable
        where TViewModel : ViewModelBase<TViewModel>
    {
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
