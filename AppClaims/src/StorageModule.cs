/*
 * Autofac module that loads CoreModule and registers two queue persistences, one for SyncRecord
 * and one for CacheRecord. Each is a ServiceEntry built from its own resource string, with lazily
 * resolved logging and stream cipher.
 */
using System;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// Storage module.
    /// </summary>
    internal sealed class StorageModule : Module
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterModule<CoreModule>();

            // A Register lambda with no lifetime call yields a new instance on each resolve.
            builder
                .Register(context => new ServiceEntry<SyncRecord>(ResourceStrings.GetString(5880), context.Resolve<Lazy<ILoggingService>>(), context.Resolve<Lazy<IStreamCipher>>()))
                .As<IQueuePersistence<SyncRecord>>();
            builder
                .Register(context => new ServiceEntry<CacheRecord>(ResourceStrings.GetString(5925), context.Resolve<Lazy<ILoggingService>>(), context.Resolve<Lazy<IStreamCipher>>()))
                .As<IQueuePersistence<CacheRecord>>();
        }
    }
}
