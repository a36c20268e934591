/*
 * Registers platform services in an Autofac container. It loads RegistrationModule first, then
 * binds four services as container-wide singletons and two encrypted file stores, one per item
 * type. Each store gets its logger and cipher as Lazy wrappers, so those are resolved only when
 * first used.
 */
using System;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Extra modules to load for this platform.
    /// </summary>
    internal sealed class ServiceRegistrationModule : Module
    {
        const string UploadFileName = "_upload.dat";
        const string RefreshFileName = "_refresh.dat";

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterModule<RegistrationModule>();
            builder.RegisterType<SessionService>().As<IStorageService>().SingleInstance();
            builder.RegisterType<CacheService>().As<ICacheService>().SingleInstance();
            builder.RegisterType<RefreshService>().As<FallbackStoreFactory>().SingleInstance();
            builder.RegisterType<UploadService>().As<ICrashReporter>().SingleInstance();
            // No lifetime is set, so each resolution builds a new store; the store's file name
            // comes from StringTable3.
            builder.Register(context => new EncryptedFileStore<ClaimItem2>(StringTable3.Get(17063), context.Resolve<Lazy<IExceptionLogger>>(), context.Resolve<Lazy<ICipherService>>())).As<IItemStore<ClaimItem2>>();
            builder.Register(context => new EncryptedFileStore<TypeReference>(StringTable3.Get(17025), context.Resolve<Lazy<IExceptionLogger>>(), context.Resolve<Lazy<ICipherService>>())).As<IItemStore<TypeReference>>();
        }
    }
}
