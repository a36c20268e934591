/*
 * Answer types for generic claim questions: String is 0, Bool 1, List 2.
 */
using System;
using System.Collections.Generic;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum GenericClaimQuestionType
    {
        String = 0,
        Bool = 1,
        List = 2
    }
}
