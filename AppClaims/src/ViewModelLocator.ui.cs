/*
 * Adds keyed view models: the first request for a key resolves one from the root container and
 * stores it, and later requests return that stored instance.
 */
using System.Collections.Generic;
using Autofac;

namespace App.Claims
{
    public partial class ViewModelLocator
    {
        private readonly Dictionary<string, MessengerViewModelBase> keyedViewModels = new Dictionary<string, MessengerViewModelBase>();

        /// <summary>
        /// Resolves one instance per key, kept until the app ends.
        /// </summary>
        public TViewModel Resolve<TViewModel>(string key)
            where TViewModel : MessengerViewModelBase
        {
            lock (this.keyedViewModels)
            {
                if (!this.keyedViewModels.TryGetValue(key, out var viewModel))
                {
                    viewModel = ContainerBootstrap.Container.Resolve<TViewModel>();
                    this.keyedViewModels.Add(key, viewModel);
                }

                // The key alone picks the entry, so asking for a stored key with another type
                // throws InvalidCastException.
                return (TViewModel)viewModel;
            }
        }
    }
}
