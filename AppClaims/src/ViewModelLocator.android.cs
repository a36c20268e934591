using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Provides access to viewmodels by type.
    /// </summary>
    public partial class ViewModelLocator
    {
        private static ViewModelLocator locator;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static ViewModelLocator Instance
        {
            get
            {
                // Lazy creation without a lock; two threads reaching this first could each build a
                // locator.
                if (locator == null)
                {
                    locator = new ViewModelLocator();
                }

                return locator;
            }
        }

        public static ViewModelLocator Current => Instance;

        private readonly Dictionary<Type, MessengerViewModelBase> viewModels = new Dictionary<Type, MessengerViewModelBase>();

        private ViewModelLocator()
        {
        }

        /// <summary>
        /// Registers the specified implementation.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="viewModel">The implementation.</param>
        public void Register<TViewModel>(TViewModel viewModel)
            where TViewModel : MessengerViewModelBase
        {
            lock (this.viewModels)
            {
                Type key = typeof(TViewModel);

                // Replaces any cached instance for the type without disposing the old one.
                if (this.viewModels.ContainsKey(key))
                {
                    this.viewModels.Remove(key);
                }

                this.viewModels.Add(key, viewModel);
            }
        }

        /// <summary>
        /// Resolves view model implementation from type
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <returns>view model implementation</returns>
        public TViewModel Resolve<TViewModel>()
            where TViewModel : MessengerViewModelBase
        {
            return this.ResolveCore<TViewModel>(null, null);
        }

        public void Reset<TViewModel>()
            where TViewModel : MessengerViewModelBase
            => this.Release<TViewModel>();

        /// <summary>
        /// Resolves view model implementation from type and lifetime scope.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="scope">The scope.</param>
        /// <returns>view model implementation</returns>
        public TViewModel Resolve<TViewModel>(ILifetimeScope scope)
            where TViewModel : MessengerViewModelBase
        {
            return this.ResolveCore<TViewModel>(null, scope);
        }

        /// <summary>
        /// Resolves view model implementation from type and single-use view model type.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="singleRunViewModelType">Type of the single run view model.</param>
        /// <returns>view model implementation.</returns>
        public TViewModel Resolve<TViewModel>(Type singleRunViewModelType)
            where TViewModel : MessengerViewModelBase
        {
            return this.ResolveCore<TViewModel>(singleRunViewModelType, null);
        }

        /// <summary>
        /// Resolves view model implementation from type.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="singleRunViewModelType">Type of the single run view model.</param>
        /// <param name="scope">The scope.</param>
        /// <returns>view model implementation.</returns>
        public TViewModel ResolveCore<TViewModel>(Type singleRunViewModelType, ILifetimeScope scope)
            where TViewModel : MessengerViewModelBase
        {
            TViewModel result = default(TViewModel);

            lock (this.viewModels)
            {
                // A scope resolves without caching, so these instances are never stored in or
                // released through the locator.
                if (scope != null)
                {
                    result = scope.Resolve<TViewModel>();
                }
                else
                {
                    // A single-run type replaces TViewModel as the cache key, letting several
                    // instances of one view model type live side by side, each released by that
                    // same key.
                    Type key = singleRunViewModelType == null ? typeof(TViewModel) : singleRunViewModelType;

                    if (this.viewModels.ContainsKey(key))
                    {
                        // If the cached entry is not a TViewModel, the cast yields null rather
                        // than throwing.
                        result = this.viewModels[key] as TViewModel;
                    }
                    else
                    {
                        TViewModel viewModel = ContainerBootstrap.Container.Resolve<TViewModel>();
                        // A null result is not cached, so the next call tries the container again.
                        if (viewModel != null)
                        {
                            this.viewModels.Add(key, viewModel);
                            result = viewModel;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deactivates, disposes and removes the specified view model type from view models dictionary.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        public void Release<TViewModel>()
            where TViewModel : MessengerViewModelBase
        {
            this.Release<TViewModel>(null);
        }

        /// <summary>
        /// Deactivates, disposes and removes the specified view model type from view models dictionary.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="singleRunViewModelType">Type of the single run view model.</param>
        public void Release<TViewModel>(Type singleRunViewModelType)
        {
            lock (this.viewModels)
            {
                Type key = singleRunViewModelType == null ? typeof(TViewModel) : singleRunViewModelType;

                if (this.viewModels.ContainsKey(key))
                {
                    MessengerViewModelBase viewModel = this.viewModels[key];
                    // The view model is deactivated even if it is not disposable; it is removed in
                    // either case.
                    viewModel.IsActive = false;

                    if (viewModel is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }

                    this.viewModels.Remove(key);
                }
            }
        }

        /// <summary>
        /// Releases all the view models except the specified type.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model to keep.</typeparam>
        public void ReleaseAllExcept<TViewModel>()
            where TViewModel : MessengerViewModelBase
        {
            lock (this.viewModels)
            {
                // ToList copies the matches first, so entries can be removed while looping.
                foreach (var viewModel in this.viewModels.Where(vm => vm.Key != typeof(TViewModel)).ToList())
                {
                    // Every view model is deactivated and removed; disposable ones are also disposed.
                    viewModel.Value.IsActive = false;

                    if (viewModel.Value is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }

                    this.viewModels.Remove(viewModel.Key);
                }
            }
        }
    }
}
