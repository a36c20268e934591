/*
 * Mutable value type holding a back-stack flag and a bool-taking callback; copies of the struct
 * share the same callback delegate.
 */
using System;

namespace App.Claims
{
    public struct NavigationStep
    {
        private bool hasBackStack;
        private Action<bool> proceedToNext;
        public bool HasBackStack { readonly get { return hasBackStack; } set { hasBackStack = value; } } public Action<bool> ProceedToNext { readonly get { return proceedToNext; } set { proceedToNext = value; } } 
    }
}
