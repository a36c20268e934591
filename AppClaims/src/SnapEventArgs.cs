/*
 * Event data carrying the AnimationPhase a snap aims at; the constructor fixes it and outside code
 * can only read it.
 */
using System;

namespace App.Claims
{
    public class SnapEventArgs : EventArgs
    {
        public SnapEventArgs(AnimationPhase target)
        {
            Target = target;
        }

        private AnimationPhase _target;

        public AnimationPhase Target
        {
            get { return _target; }
            private set { _target = value; }
        }
    }
}
