/*
 * Lets Autofac resolve a fixed set of native framework interfaces by reading each one off an
 * IDiComponentRoot that is itself resolved from the container. When Autofac asks this source about
 * a service, RegistrationsFor looks the service type up in a static factory table. On a match it
 * builds one registration whose delegate resolves the root and returns the matching sub-component
 * property. An IDiComponentRoot must be registered elsewhere in the container for these
 * resolutions to succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Delegate;
using Autofac.Core.Lifetime;
using Autofac.Core.Registration;
using Bravavel.Mobile.Framework.Connectivity;
using Bravavel.Mobile.Framework.Diagnostics.CrashReporting;
using Bravavel.Mobile.Framework.Diagnostics.Logging;
using Bravavel.Mobile.Framework.MessageBus;
using Bravavel.Mobile.Framework.Storage.InsecureStorage;
using Bravavel.Mobile.Framework.Storage.SecureStorage;

namespace App.Claims
{
    /// <summary>
    /// MyBravavel Framework module.
    /// </summary>
    public class ComponentRegistrationSource : IRegistrationSource
    {
        /// <summary>
        /// Each key is a service type this source answers for, mapped to a lambda that reads the
        /// instance from the root; any type not listed gets no registration here.
        /// </summary>
        private static readonly Dictionary<Type, Func<IDiComponentRoot, object>> FrameworkTypeFactories
            = new()
            {
                { typeof(ICrashLoggerService), c => c.DiagnosticsSubComponent.CrashLoggerService },
                { typeof(INativeLogger), c => c.DiagnosticsSubComponent.Logger },
                {
                    typeof(INativeInsecureStorage),
                    c => c.StorageSubComponent.InsecureStorage
                },
                {
                    typeof(INativeSecureStorage),
                    c => c.StorageSubComponent.SecureStorage
                },
                {
                    typeof(INativeAppLifetimeSecureStorage),
                    c => c.StorageSubComponent.AppLifetimeSecureStorage
                },
                {
                    typeof(INativeAppLifetimeSharedSecureStorage),
                    c => c.StorageSubComponent.AppLifetimeSharedSecureStorage
                },
                { typeof(INativeMessenger), c => c.MessageBusSubComponent.Messenger },
                { typeof(INativeConnectivity), c => c.ConnectivityComponent.Connectivity }
            };

        /// <inheritdoc/>
        public bool IsAdapterForIndividualComponents => false;

        /// <summary>
        /// Autofac calls this for each requested service; the result holds either no registration
        /// or exactly one.
        /// </summary>
        public IEnumerable<IComponentRegistration> RegistrationsFor(
            Service service,
            Func<Service, IEnumerable<ServiceRegistration>> registrationAccessor)
        {
            // Services that carry no type, or whose type is not a key in the table, fall through
            // to the empty result.
            if (service is not IServiceWithType typedService || !FrameworkTypeFactories.TryGetValue(
                typedService.ServiceType!,
                out var factory))
            {
                return Enumerable.Empty<IComponentRegistration>();
            }

            // Every matching call creates a new registration with its own fresh id.
            Guid guid = Guid.NewGuid();
            DelegateActivator activator = new(
                typedService.ServiceType!,
                (c, p) =>
                {
                    // The root is resolved when the component is activated, not when it is
                    // registered, so resolution throws if no IDiComponentRoot is registered.
                    IDiComponentRoot subFrameworkComponent = c.Resolve<IDiComponentRoot>();
                    object component = factory(subFrameworkComponent);
                    return component;
                });

            // One instance per lifetime scope; the scope does not dispose it when the scope
            // ends, because the instance comes from the shared sub-component.
            ComponentRegistration registration = new(
                guid,
                activator,
                new CurrentScopeLifetime(),
                InstanceSharing.None,
                InstanceOwnership.ExternallyOwned,
                new[] { service },
                new Dictionary<string, object>());

            return new[] { registration };
        }
    }
}
