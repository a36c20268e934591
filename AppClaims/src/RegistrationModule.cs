/*
 * Registers the claim services with Autofac. The key provider and the persistent retry queue are
 * single shared instances; the other services use Autofac's default of a new instance on every
 * resolve.
 */
using Autofac;

namespace App.Claims
{
    sealed class RegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<KeyStore>().As<IKeyProvider>().SingleInstance();
            builder.RegisterType<AesStreamCipher>().As<ICipherService>();

            builder.RegisterType<ExceptionLogger>().As<IExceptionLogger>();

            // Built by a factory lambda so the queue gets the registered item store along with the
            // fixed arguments 10 and 30.
            builder.Register<ExpiringQueue<TypeReference>>(_ => new ExpiringQueue<TypeReference>(_.Resolve<IItemStore<TypeReference>>(), 10, 30)).As<IRetryQueue<TypeReference>>();

            builder.RegisterType<RetryQueue>().As<IPersistentQueue>().SingleInstance();
        }
    }
}
