/*
 * Lazily builds one shared Autofac lifetime scope, adding service and repository modules, and
 * disposes it on request so the next read builds a new one.
 */
using System;
using Autofac;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
	public static class LifetimeScopeHolder
	{
		private static readonly object syncRoot = new();
		private static ILifetimeScope scope;
		public static ILifetimeScope LifetimeScope
		{
			get
			{
				lock (syncRoot)
					return scope ??= ContainerBootstrap.Container.BeginLifetimeScope(builder =>
					{
						builder.RegisterModule<ServiceModule>();
						builder.RegisterModule<RepositoryModule>();
					});
			}
		}

		public static void EndLifetimeScope()
		{
			lock (syncRoot)
			{
				(scope as IDisposable)?.Dispose();
				// Without this, the getter would return the disposed scope.
				scope = null;
			}
		}
	}
}
