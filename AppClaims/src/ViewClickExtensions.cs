using System.Windows.Input;
using Android.Views;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Runs a command when a view is tapped (or raises the named event); SubscribeClick also logs the
    /// tap under the given analytics name.
    /// </summary>
    public static class ViewClickExtensions
    {
        public static void SubscribeClick(this View view, string analyticsName, ICommand command) => view.SubscribeClick<object>(analyticsName, command, null);

        public static void SubscribeClick<T>(this View view, string analyticsName, ICommand command, T parameter)
        {
            view.Click += (sender, args) => ContainerBootstrap.Container.Resolve<IAnalyticsService>().LogEvent(analyticsName);
            BindingFactory.SetCommand(view, nameof(View.Click), command, parameter);
        }
    }
}
