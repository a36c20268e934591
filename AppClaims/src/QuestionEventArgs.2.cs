/*
 * Event data carrying the question whose response changed, used by ResponseChanged and
 * PageChanged.
 */
using System;

namespace App.Claims;

public sealed class QuestionEventArgs : EventArgs
{
    private readonly Question question;

    public QuestionEventArgs(Question question)
    {
        this.question = question;
    }

    public Question Question => this.question;
}
