/*
 * Generic binding type with two constructors, one taking property names and one taking
 * expressions. Both pass every argument unchanged to the base binding, which subscribes and pushes
 * the first value while it is being constructed.
 */
using System;
using System.Linq.Expressions;

namespace App.Claims
{
    /// <summary>
    /// The binding that the project's binding helpers name; it works as <see cref="Binding3{TSource, TTarget}"/>.
    /// </summary>
    public class Binding<TSource, TTarget> : Binding3<TSource, TTarget>
    {
        /// <summary>
        /// The names are looked up once, on the given source and target objects. A target is bound
        /// only when both the target and its property name are given.
        /// </summary>
        public Binding(object source, string sourcePropertyName, object target = null, string targetPropertyName = null, BindingMode mode = BindingMode.Default, TSource fallbackValue = default, TSource targetNullValue = default)
            : base(source, sourcePropertyName, target, targetPropertyName, mode, fallbackValue, targetNullValue)
        {
        }

        public Binding(object source, Expression<Func<TSource>> sourceExpression, object target = null, Expression<Func<TTarget>> targetExpression = null, BindingMode mode = BindingMode.Default, TSource fallbackValue = default, TSource targetNullValue = default)
            : base(source, sourceExpression, target, targetExpression, mode, fallbackValue, targetNullValue)
        {
        }
    }
}
