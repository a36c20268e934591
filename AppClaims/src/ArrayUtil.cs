/*
 * True for a null sequence or for one with no elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.Claims
{
    public static class ArrayUtil
    {
        public static bool IsNullOrEmpty<T>(IEnumerable<T> items) => items == null || !items.Any();
    }
}
