using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public abstract class ViewModelBase : ObservableRecipient, IDisposable
    {
        protected ViewModelBase()
            : base(WeakReferenceMessenger.Default)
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
