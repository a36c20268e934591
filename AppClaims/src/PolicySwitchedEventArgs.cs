/*
 * Event data that carries a PolicyCollection outcome; the value can still be changed after
 * construction.
 */
using System;

namespace App.Claims
{
    public sealed class PolicySwitchedEventArgs : EventArgs
    {
        public PolicySwitchedEventArgs(PolicyCollection policy)
        {
            Policy = policy;
        }

        public PolicyCollection Policy { get; set; }
    }
}
