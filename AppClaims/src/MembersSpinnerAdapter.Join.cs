namespace App.Claims
{
    using System;

    /// <summary>
    /// The member the other version's screens hand this adapter for a chosen row (their spinners report
    /// the choice through the spinner's own event; a screen clears it when it lets the adapter go).
    /// </summary>
    public partial class MembersSpinnerAdapter<T>
    {
        public Action<T> ItemSelected { get; set; }
    }
}
