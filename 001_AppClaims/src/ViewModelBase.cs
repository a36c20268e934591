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

        /// <summary>
        /// Raises PropertyChanged for the property the expression names.
        /// </summary>
        protected void RaisePropertyChanged<TValue>(System.Linq.Expressions.Expression<Func<TViewModel, TValue>> property, bool broadcast = false)
        {
            if (property.Body is System.Linq.Expressions.MemberExpression member)
            {
                this.OnPropertyChanged(member.Member.Name);
            }
        }
    }
}
