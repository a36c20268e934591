using System.Linq.Expressions;
using System.Windows.Input;
using Android.Views;

namespace App.Claims
{
    public static partial class BindingFactory
    {
        public static Binding3<TSource, TSource> Bind<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, mode, fallbackValue, targetNullValue);

        public static void BindCommand<T>(View view, ICommand command, T parameter) => SetCommand(view, nameof(View.Click), command, parameter);
    }
}
