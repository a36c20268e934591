/*
 * Uses lambda expression trees to get a member's name and value, and to assign a value to a field
 * or property. GetPropertyInfo finds the member access, unwrapping a conversion node, and
 * GetPropertyName and GetPropertyValue build on it. SetMemberValue compiles a setter delegate on
 * each call and then invokes it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace App.Claims
{
    public static class ExpressionExtensions
    {
        public static string GetPropertyName<T>(this T _, Expression<Func<T, object>> exp)
        {
            // The instance is ignored, because only the expression is inspected.
            var propertyInfo = GetPropertyInfo(default(T), exp);
            return propertyInfo?.Name;
        }

        public static object GetPropertyValue<T, TProperty>(this T item, Expression<Func<T, TProperty>> exp)
        {
            GetPropertyInfo(item, exp);
            // Compiles the expression on every call, so this is costly in hot paths.
            var value = exp.Compile()(item);
            // Default values come back as null, so an int property holding 0 returns null.
            return !IsThisDefault(value) ? value : null;
        }
        
        public static PropertyInfo GetPropertyInfo<T, TProperty>(this T item, Expression<Func<T, TProperty>> exp)
        {
            var member = exp.Body as MemberExpression;
            if (member == null)
            {
                // A lambda such as x => (object)x.Age wraps the member access in a Convert node,
                // so the operand is unwrapped.
                if (exp.Body is UnaryExpression unary)
                {
                    member = unary.Operand as MemberExpression;
                }
            }

            // A field member yields null here, because only PropertyInfo passes the cast.
            return member.Member as PropertyInfo;
        }

        public static void SetMemberValue<T, TValue>(this T item, Expression<Func<T, TValue>> exp, TValue value)
        {
            FieldInfo fi;
            MemberExpression member;
            Expression conversion;
            Action<T, TValue> setter = null;
            var objParam = Expression.Parameter(typeof(T), "x");
            var valParam = Expression.Parameter(typeof(TValue), "val");

            // Unlike GetPropertyInfo, a Convert node is not unwrapped here.
            member = exp.Body as MemberExpression;

            switch (member.Member.MemberType)
            {
                case MemberTypes.Field:
                    fi = member.Member as FieldInfo;

                    if (fi == null)
                    {
                        throw new ArgumentException("Couldn't find the property being bound: " +
                                                    member.Member);
                    }

                    var fieldNode = Expression.Field(objParam, fi);
                    // Adds a cast only when TValue differs from the field's type.
                    conversion = valParam.Type == fi.FieldType
                        ? valParam
                        : Expression.Convert(valParam, fi.FieldType);
                    setter = Expression.Lambda<Action<T, TValue>>(Expression.Assign(fieldNode, conversion),
                        new[] {objParam, valParam}).Compile();
                    break;
                case MemberTypes.Property:
                    if (!(member.Member is PropertyInfo pi))
                    {
                        throw new ArgumentException("Couldn't find the property being bound: " +
                                                    member.Member);
                    }

                    conversion = objParam.Type == pi.PropertyType
                        ? valParam
                        : Expression.Convert(valParam, pi.PropertyType);
                    // For a read-only property the setter stays null, so the call does nothing.
                    if (pi.CanWrite)
                    {
                        var methodCall = Expression.Call(objParam, pi.SetMethod, conversion);
                        setter = Expression.Lambda<Action<T, TValue>>(methodCall, objParam, valParam).Compile();
                    }

                    break;
            }

            // Member kinds other than field or property also leave the setter null and are
            // ignored.
            if (setter != null)
            {
                setter(item, value);
            }
        }

        private static bool IsThisDefault<T>(T item) => EqualityComparer<T>.Default.Equals(item, default(T));
    }
}
