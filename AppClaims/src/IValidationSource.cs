/*
 * Raises ValidationChanged with prompt event args; the event is nullable because there may be no
 * subscribers.
 */
using System;

namespace App.Claims
{
    public interface IValidationSource
    {
        event EventHandler<PromptEventArgs>? ValidationChanged;
    }
}
