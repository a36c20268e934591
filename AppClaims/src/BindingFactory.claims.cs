/*
 * Binds a command with a fixed parameter to a view's Click event.
 */
using System.Windows.Input;
using Android.Views;

namespace App.Claims
{
    public static partial class BindingFactory
    {
        public static void BindCommand<T>(View view, ICommand command, T parameter) => SetCommand(view, nameof(View.Click), command, parameter);
    }
}
