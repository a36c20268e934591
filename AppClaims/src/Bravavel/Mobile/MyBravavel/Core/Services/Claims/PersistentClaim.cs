/*
 * Carries a claim's string key-value data, start time, form and flow type as plain public fields,
 * with no logic.
 */
using System;
using System.Collections.Generic;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;

namespace Bravavel.Mobile.MyBravavel.Core.Services.Claims
{
    public sealed class PersistentClaim
    {
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a dictionary.
        /// </summary>
        public Dictionary<string, string> ClaimData;
        public DateTime ClaimStartedDate;
        public ClaimForm ClaimStartedModality;
        public ClaimFlowType ClaimFlowType;
    }
}
