/*
 * Adds the picked practice, all results read straight from the practices-by-id map's values, and a
 * check for whether a practice is picked.
 */
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    public sealed partial class FindProviderViewModel
    {
        public Practice PickedPractice { get; private set; }

        public IEnumerable<Practice> AllResults => this.practicesById.Values;

        public bool IsPraciceDetailedViewNotNull() => this.PickedPractice is not null;
    }
}
