using System.Windows.Input;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// <see cref="BindingFactory"/>'s command wiring as called on a view.
    /// </summary>
    public static class ViewCommandExtensions
    {
        public static void SetCommand(this View view, ICommand command) => BindingFactory.SetCommand(view, command);

        public static void SetCommand(this View view, string eventName, ICommand command) => BindingFactory.SetCommand(view, eventName, command);
    }
}
