/*
 * Base activity that lazily resolves its view model from an Autofac lifetime scope and keeps the
 * view model and scope across activity recreation. On save it stores both in static dictionaries
 * under a new GUID and writes the GUID into the bundle. OnCreate parses a GUID from the bundle,
 * takes the matching entries and removes them. Subclass bindings are attached on resume, and
 * detached and cleared on pause.
 */
using Android.OS;
using Autofac;
using System;
using System.Collections.Generic;

namespace App.Claims
{
    public abstract class ReattachableViewModelActivity<TViewModel> : KeyboardAwareActivity
        where TViewModel : MessengerViewModelBase
    {
        private const string ViewModelGuidKey = "vmguid";
        /// <summary>
        /// Static, so entries outlive the instance that added them. Each closed TViewModel type has
        /// its own pair of dictionaries.
        /// </summary>
        private static readonly IDictionary<Guid, TViewModel> RetainedViewModels = new Dictionary<Guid, TViewModel>();
        private static readonly IDictionary<Guid, ILifetimeScope> RetainedScopes = new Dictionary<Guid, ILifetimeScope>();
        private ILifetimeScope lifetimeScope;
        /// <summary>
        /// Set once the scope is handed to RetainedScopes, so that Dispose leaves the scope alone.
        /// </summary>
        private bool scopeRetained;
        private TViewModel viewModel;
        private readonly IList<Binding2> bindings =
            new List<Binding2>();
        protected ReattachableViewModelActivity()
        {
        }
        protected ReattachableViewModelActivity(IntPtr javaReference,
                              Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
        public virtual TViewModel ViewModel
        {
            get
            {
                // The first read opens a child scope of the app container and resolves the view
                // model from it. Later reads return the same instance, whether it was resolved
                // here or restored in OnCreate.
                if (lifetimeScope is null)
                {
                    lifetimeScope = ContainerBootstrap.Container.BeginLifetimeScope();
                }
                return viewModel ??=
                       lifetimeScope.Resolve<TViewModel>();
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState is not null)
            {
                // A missing or unparsable value, or a GUID with no entry, leaves viewModel null,
                // so the getter resolves a new one. Entries are removed as they are taken, so each
                // is restored at most once.
                if (Guid.TryParse(savedInstanceState
                                          .GetString(StringTable3.Get(8912)), out var guid))
                {
                    if (RetainedViewModels.ContainsKey(guid))
                    {
                        viewModel = RetainedViewModels[guid];
                        RetainedViewModels.Remove(guid);
                        if (RetainedScopes.TryGetValue(guid, out var scope))
                        {
                            lifetimeScope = scope;
                            RetainedScopes.Remove(guid);
                        }
                    }
                }
            }
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Nothing is stored if the view model was never created. Each save uses a new GUID, so
            // repeated saves add separate entries instead of colliding.
            if (viewModel is not null)
            {
                var guid = Guid.NewGuid();
                RetainedViewModels.Add(guid, viewModel);
                RetainedScopes.Add(guid, lifetimeScope);
                scopeRetained = true;
                outState.PutString(StringTable3.Get(8813),
                                   guid.ToString());
            }

            base.OnSaveInstanceState(outState);
        }
        protected override void OnResume()
        {
            base.OnResume();
            AttachBindings();
        }
        protected override void OnPause()
        {
            DetachBindings();
            base.OnPause();
        }
        protected void AddBinding<TSource, TTarget>(Binding3<TSource, TTarget> binding)
        {
            bindings.Add(binding);
        }
        protected virtual void AttachBindings()
        {
        }
        protected virtual void DetachBindings()
        {
            // Detaching and then clearing lets the next AttachBindings start from an empty list.
            foreach (var item in bindings)
            {
                item.Detach();
            }
            bindings.Clear();
        }
        protected override void ReleaseAndroidReferences()
        {
            DetachBindings();
            base.ReleaseAndroidReferences();
        }
        protected override void Dispose(bool disposing)
        {
            viewModel = null;
            if (lifetimeScope is not null)
            {
                // A scope handed to the saved state belongs to the instance that restores it,
                // which may already use it when this one is disposed.
                if (!scopeRetained)
                {
                    lifetimeScope.Dispose();
                }
                lifetimeScope = null;
            }
            // Disposing empties both static dictionaries for this TViewModel type.
            if (disposing)
            {
                RetainedViewModels.Clear();
                RetainedScopes.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
