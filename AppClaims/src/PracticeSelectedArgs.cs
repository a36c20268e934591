/*
 * Event arguments carrying the practices passed as added; the property is only assigned in the
 * constructor.
 */
namespace App.Claims
{
    using System.Collections.Generic;
    using Bravavel.Mobile.MyBravavel.Core.Model;

    public sealed class PracticeSelectedArgs : System.EventArgs
    {
        public PracticeSelectedArgs(IEnumerable<Practice> added)
        {
            Added = added;
        }

        public IEnumerable<Practice> Added { get; private set; }
    }
}
