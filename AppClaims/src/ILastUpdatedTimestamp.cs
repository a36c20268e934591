/*
 * Holds a settable, nullable DateTime for when something was last updated.
 */
using System;

namespace App.Claims
{
    internal interface ILastUpdatedTimestamp
    {
        DateTime? LastUpdatedOn { get; set; }
    }
}
