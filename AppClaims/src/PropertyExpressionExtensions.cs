namespace App.Claims;

using System;
using System.Linq.Expressions;

public static class PropertyExpressionExtensions
{
    /// <summary>
    /// Gets the name of the property referenced by the expression. Useful for supporting property notifications.
    /// </summary>
    /// <typeparam name="TSource">The type being inspected for the property value.</typeparam>
    /// <param name="source">The source being assigned the property value.</param>
    /// <param name="propertyExpression">The expression for the property value being retrieved.</param>
    /// <returns>The name of the property.</returns>
    public static string GetPropertyName<TSource>(this TSource source, Expression<Func<TSource, object>> propertyExpression)
    {
        // Value-type properties are wrapped in a Convert node by the object return type;
        // GetPropertyInfo unwraps it.
        System.Reflection.PropertyInfo propertyInfo = GetPropertyInfo<TSource, object>(source, propertyExpression);

        if (propertyInfo == null)
        {
            return null;
        }

        return propertyInfo.Name;
    }

    /// <summary>
    /// Gets the value of the property referenced by the expression.
    /// </summary>
    /// <typeparam name="TSource">The type being inspected for the property value.</typeparam>
    /// <typeparam name="TProperty">The type of the property value being retrieved.</typeparam>
    /// <param name="source">The source being assigned the property value.</param>
    /// <param name="propertyExpression">The expression for the property value being retrieved.</param>
    /// <returns>The value of the property, represented as an object. null if the value was not set.</returns>
    public static object GetPropertyValue<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> propertyExpression)
    {
        // The result is discarded, so this call only runs the same expression-shape checks as
        // GetPropertyInfo.
        _ = GetPropertyInfo<TSource, TProperty>(source, propertyExpression);

        // The expression is compiled again on every call.
        TProperty value = propertyExpression.Compile().Invoke(source);

        // A value equal to its type's default is reported as null, so 0, false and null all come
        // back as null.
        if (!IsDefaultValue(value))
        {
            return value;
        }

        return null;
    }

    // https://stackoverflow.com/questions/671968/retrieving-property-name-from-lambda-expression
    //
    // This: source => source.PropertyName
    // Will be represented as a MemberExpression, where it is a property reference (PropertyInfo),
    // with a name (PropertyName) from a parameter (source).
    // The expression lambda Body will point to the MemberExpression.
    //
    // This: () => Local.PropertyName
    // Will be represented as a MemberExpression, where it is a property reference (PropertyInfo),
    // with a name (PropertyName) from a field reference (Local is a captured closure).
    // The expression lambda Body will point to the MemberExpression.
    //
    // This: source => source.Number
    // Will be represented as a UnaryExpression, where it is a cast operator (int to object).
    // The expression lambda Body will point to the UnaryExpression and its Operand will
    // point to a MemberExpression like in the first case.
    //
    // This: () => Local.Number
    // Will be represented as a UnaryExpression, where it is a cast operator (int to object).
    // The expression lambda Body will point to the UnaryExpression and its Operand will
    // point to a MemberExpression like in the second case.
    /// <summary>
    /// Gets the property referenced by the expression.
    /// </summary>
    /// <typeparam name="TSource">The type being inspected for the property value.</typeparam>
    /// <typeparam name="TProperty">The type of the property value being retrieved.</typeparam>
    /// <param name="source">The source being assigned the property value.</param>
    /// <param name="propertyExpression">The expression for the property value being retrieved.</param>
    /// <returns>The extracted property information.</returns>
    public static System.Reflection.PropertyInfo GetPropertyInfo<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> propertyExpression)
    {
        // This accepts either a direct member access or a single unary conversion wrapping one.
        MemberExpression memberExpression = propertyExpression.Body as MemberExpression;

        if (memberExpression == null)
        {
            UnaryExpression unaryExpression = propertyExpression.Body as UnaryExpression;

            if (unaryExpression != null)
            {
                memberExpression = unaryExpression.Operand as MemberExpression;
            }
        }

        // The result is null when the member is a field and not a property.
        return memberExpression.Member as System.Reflection.PropertyInfo;
    }

    /// <summary>
    /// Helper method to assign a value to a property while using the expression-based method of specifying
    /// a property, which in and of itself does not allow for assignments.
    /// </summary>
    /// <typeparam name="TSource">The type being inspected for the property value.</typeparam>
    /// <typeparam name="TProperty">The type of the property value being retrieved.</typeparam>
    /// <param name="source">The source being assigned the property value.</param>
    /// <param name="propertyExpression">The expression for the property value being retrieved.</param>
    /// <param name="propertyValue">The value to assign to the property.</param>
    public static void SetPropertyValue<TSource, TProperty>(this TSource source, Expression<Func<TSource, TProperty>> propertyExpression, TProperty propertyValue)
    {
        // Only a direct member access is handled here; a body wrapped in Convert is not unwrapped.
        MemberExpression memberExpression = propertyExpression.Body as MemberExpression;

        ParameterExpression sourceParameter = Expression.Parameter(typeof(TSource), StringTable3.Get(27755));
        ParameterExpression valueParameter = Expression.Parameter(typeof(TProperty), StringTable3.Get(27746));

        Action<TSource, TProperty> setter = null;

        if (memberExpression.Member.MemberType == System.Reflection.MemberTypes.Field)
        {
            System.Reflection.FieldInfo fieldInfo = memberExpression.Member as System.Reflection.FieldInfo;

            if (fieldInfo == null)
            {
                throw new ArgumentException(StringTable3.Get(28655) + memberExpression.Member?.ToString());
            }

            MemberExpression fieldExpression = Expression.Field(sourceParameter, fieldInfo);
            // A Convert node is added only when the value's type differs from the field's type.
            Expression assignedValue = valueParameter.Type == fieldInfo.FieldType ? valueParameter : Expression.Convert(valueParameter, fieldInfo.FieldType);

            setter = Expression.Lambda<Action<TSource, TProperty>>(Expression.Assign(fieldExpression, assignedValue), new ParameterExpression[] { sourceParameter, valueParameter }).Compile();
        }
        else if (memberExpression.Member.MemberType == System.Reflection.MemberTypes.Property)
        {
            System.Reflection.PropertyInfo propertyInfo = memberExpression.Member as System.Reflection.PropertyInfo;

            if (propertyInfo == null)
            {
                throw new ArgumentException(StringTable3.Get(28608) + memberExpression.Member?.ToString());
            }

            // This compares the source type, not the value type, with the property type before
            // deciding on a Convert.
            Expression assignedValue = sourceParameter.Type == propertyInfo.PropertyType ? valueParameter : Expression.Convert(valueParameter, propertyInfo.PropertyType);

            // The setter calls the property's set accessor, so the property must have one.
            setter = Expression.Lambda<Action<TSource, TProperty>>(Expression.Call(sourceParameter, propertyInfo.SetMethod, new Expression[] { assignedValue }), new ParameterExpression[] { sourceParameter, valueParameter }).Compile();
        }

        // Members that are neither fields nor properties leave setter null, and the call then does
        // nothing.
        if (setter != null)
        {
            setter(source, propertyValue);
        }
    }
    /// <summary>
    /// Private helper to determine if a value is the default value for its type.
    /// </summary>
    /// <typeparam name="TProperty">The type of the property value being inspected.</typeparam>
    /// <param name="value">The value being checked to determine if its the type's default.</param>
    /// <returns>True if the property value is its default value, otherwise false.</returns>
    private static bool IsDefaultValue<TProperty>(TProperty value)
    {
        // EqualityComparer.Default treats null as the default for reference and nullable types.
        return System.Collections.Generic.EqualityComparer<TProperty>.Default.Equals(value, default(TProperty));
    }
}
