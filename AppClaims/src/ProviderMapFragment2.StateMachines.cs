/*
 * Holds three async state machines behind ProviderMapFragment2's asynchronous steps.
 * AwaitMapStateMachine waits for the map to become ready, stores it and queues ConfigureMap on the
 * main thread. CameraChangeState records the new zoom level and then runs the location update and
 * the practice load in sequence, unless a search is pending. UpdateStateMachine queues a bounds
 * update on the main thread and waits until that work signals completion. In each, State is -1
 * while running, 0 or 1 while suspended at an await, and -2 once finished.
 */
using Android.Gms.Maps;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, Android.Gms.Maps.GoogleMap.IOnMapLoadedCallback, Android.Runtime.IJavaObject, System.IDisposable, Java.Interop.IJavaPeerable, Android.Gms.Maps.IOnMapReadyCallback, GoogleMapsUtils.Android.Clustering.ClusterManager.IOnClusterItemClickListener, GoogleMapsUtils.Android.Clustering.ClusterManager.IOnClusterClickListener, Android.Views.View.IOnTouchListener, IBackPressHandler
    {
        private partial struct AwaitMapStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Each call either starts the work (State not 0) or resumes after the map task
            /// completes (State 0).
            /// </summary>
            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ProviderMapFragment2 owner = Owner;
                try
                {
                    TaskAwaiter<GoogleMap> taskAwaiter;
                    if (num != 0)
                    {
                        // The location-granted flag is cleared before waiting, so it stays false
                        // at least until the map is ready.
                        owner.IsLocationGranted = false;
                        taskAwaiter = owner.MapReadySource.Task.GetAwaiter();
                        if (!taskAwaiter.IsCompleted)
                        {
                            State = 0;
                            mapAwaiter = taskAwaiter;
                            // Suspends; the builder calls MoveNext again with State 0 when the map
                            // task finishes.
                            Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        taskAwaiter = mapAwaiter;
                        mapAwaiter = default(TaskAwaiter<GoogleMap>);
                        State = -1;
                    }
                    // GetResult returns the map or rethrows a fault from MapReadySource, which the
                    // catch turns into a faulted task.
                    owner.Map = taskAwaiter.GetResult();
                    if (owner.Map != null)
                    {
                        // Configuration is queued on the main thread and not awaited, so this task
                        // completes before ConfigureMap runs, and a null map skips it.
                        MainThread.BeginInvokeOnMainThread(new Action(owner.ConfigureMap));
                    }
                }
                catch (Exception exception)
                {
                    // Any exception marks the machine finished and faults the returned task rather
                    // than propagating to the caller of MoveNext.
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private struct CameraChangeState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public ProviderMapFragment2 Owner;

            /// <summary>
            /// Camera position whose Zoom is copied to the view model before the location and
            /// practice updates run.
            /// </summary>
            public Android.Gms.Maps.Model.CameraPosition TargetPosition;

            /// <summary>
            /// Shared by both awaits; State tells which await it belongs to.
            /// </summary>
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ProviderMapFragment2 owner = Owner;
                try
                {
                    TaskAwaiter taskAwaiter;
                    // State 1 resumes after LoadPracticesAsync, State 0 after UpdateLocationAsync,
                    // and anything else is the first run.
                    if (num != 1)
                    {
                        if (num != 0)
                        {
                            // While a search is pending, camera moves complete immediately without
                            // changing zoom or reloading practices.
                            if (owner.IsSearchPending)
                            {
                                State = -2;
                                Builder.SetResult();
                                return;
                            }
                            owner.ViewModel.ZoomLevel = TargetPosition.Zoom;
                            taskAwaiter = owner.UpdateLocationAsync().GetAwaiter();
                            if (!taskAwaiter.IsCompleted)
                            {
                                State = 0;
                                awaiter = taskAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            taskAwaiter = awaiter;
                            awaiter = default(TaskAwaiter);
                            State = -1;
                        }
                        // Rethrows any failure of UpdateLocationAsync, which ends the sequence
                        // before practices are loaded.
                        taskAwaiter.GetResult();
                        // Practices load only after the location update has finished, so the load
                        // sees the updated location.
                        taskAwaiter = owner.LoadPracticesAsync().GetAwaiter();
                        if (!taskAwaiter.IsCompleted)
                        {
                            State = 1;
                            awaiter = taskAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        taskAwaiter = awaiter;
                        awaiter = default(TaskAwaiter);
                        State = -1;
                    }
                    taskAwaiter.GetResult();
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

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private struct UpdateStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public ProviderMapFragment2 Owner;

            private TaskAwaiter<int> awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                try
                {
                    TaskAwaiter<int> taskAwaiter;
                    if (num != 0)
                    {
                        // The context carries the owner and a TaskCompletionSource that the
                        // main-thread bounds update completes to release this machine.
                        ZoomToBoundsContext context = new ZoomToBoundsContext
                        {
                            Owner = Owner,
                            Completion = new TaskCompletionSource<int>()
                        };
                        // Queued on the main thread, not run inline, so it works from any calling
                        // thread.
                        MainThread.BeginInvokeOnMainThread(new Action(context.RunBoundsUpdate));
                        taskAwaiter = context.Completion.Task.GetAwaiter();
                        if (!taskAwaiter.IsCompleted)
                        {
                            State = 0;
                            awaiter = taskAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        taskAwaiter = awaiter;
                        awaiter = default(TaskAwaiter<int>);
                        State = -1;
                    }
                    // The integer result is discarded; only completion or a fault matters here.
                    taskAwaiter.GetResult();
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

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
