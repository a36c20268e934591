/*
 * Pairs an opt-out preference with an asynchronous callback; both are set only in the constructor
 * and are read-only outside the class.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public sealed class OptOutPrompt
    {
        public OptOutPrompt(bool optOutPref, Func<Task> onSuccessAction)
        {
            OptOutPref = optOutPref;
            OnSuccessAction = onSuccessAction;
        }

        public bool OptOutPref { get; private set; }
       
        public Func<Task> OnSuccessAction { get; private set; }
    }
}
