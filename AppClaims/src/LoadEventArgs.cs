/*
 * Event data carrying a sequence of practices, exposed through Added, which only the constructor
 * sets.
 */
using Bravavel.Mobile.MyBravavel.Core.Model;
using System;
using System.Collections.Generic;

namespace App.Claims
{
    public sealed class LoadEventArgs : EventArgs
    {
        public LoadEventArgs(IEnumerable<Practice> practices)
        {
            Added = practices;
        }

        public IEnumerable<Practice> Added { get; private set; }
    }
}
