/*
 * Async state machine struct that awaits the owner's LoadVisibleRegionAsync and completes its
 * builder's task with the outcome. Next to it, a closure class holds a camera position, a zoom
 * level, an animate flag and the owning fragment for a camera move.
 */
using System;
using System.Runtime.CompilerServices;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    public partial class ProviderMapFragment
    {
        private sealed partial class CameraMoveClosure
        {
            internal Position Position;

            internal float ZoomLevel;

            internal bool Animate;

            internal ProviderMapFragment Owner;
        }

        private struct MapLoader : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public ProviderMapFragment Owner;

            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                try
                {
                    // Any state other than 0 starts the load; state 0 means the machine has
                    // resumed after the awaiter finished, so it goes straight to GetResult.
                    if (State != 0)
                    {
                        awaiter = Owner.LoadVisibleRegionAsync().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            State = 0;
                            // Registers this struct to run MoveNext again when the load completes,
                            // then returns at once without blocking.
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }

                    // GetResult rethrows any load failure, and the catch turns it into a faulted
                    // task; -2 marks the machine as finished in both paths.
                    State = -1;
                    awaiter.GetResult();
                }
                catch (Exception exception)
                {
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) => Builder.SetStateMachine(stateMachine);
        }
    }
}
