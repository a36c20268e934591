/*
 * Holds three async state machines that CentreRepository uses to refresh its cached data and to
 * wait on its gate. PendingFetchState asks whether a payment is pending; only then does it fetch
 * the current payment details through the transaction store, storing them and sending an
 * AlertWrapper message when they differ. LoadCentresAsyncState fetches scheduled payment amounts
 * into paymentFrequencies. ReleaseLockAsyncState waits on gate and releases it at once. Owner,
 * Token and Builder must be set before the first MoveNext.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    internal sealed partial class CentreRepository : IPaymentService, IDisposable
    {
        private partial struct PendingFetchState : IAsyncStateMachine
        {
            /// <summary>
            /// The value 0 means suspended on the pending check and 1 means suspended on the
            /// details fetch; any other value starts from the beginning. The value -2 marks
            /// completion.
            /// </summary>
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public CancellationToken Token;

            public CentreRepository Owner;

            private TaskAwaiter<bool> BoolAwaiter;

            private TaskAwaiter<PaymentDetails3> CentreAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                // Working copies of the state and the owner; the fields themselves are updated
                // before each suspension so that a later MoveNext resumes in the right branch.
                int state = State;
                CentreRepository owner = Owner;
                try
                {
                    TaskAwaiter<PaymentDetails3> detailsAwaiter = default(TaskAwaiter<PaymentDetails3>);
                    bool fetched;
                    // Resuming here means the pending check already returned true, so fetched is
                    // set without calling it again.
                    if (state == 1)
                    {
                        detailsAwaiter = CentreAwaiter;
                        CentreAwaiter = default(TaskAwaiter<PaymentDetails3>);
                        state = -1;
                        State = -1;
                        fetched = true;
                    }
                    else
                    {
                        TaskAwaiter<bool> pendingAwaiter;
                        if (state == 0)
                        {
                            pendingAwaiter = BoolAwaiter;
                            // The awaiter field is cleared so the struct no longer holds the
                            // completed task.
                            BoolAwaiter = default(TaskAwaiter<bool>);
                            state = -1;
                            State = -1;
                        }
                        else
                        {
                            pendingAwaiter = owner.IsPaymentPendingAsync().GetAwaiter();
                            if (!pendingAwaiter.IsCompleted)
                            {
                                // State and awaiter are saved before AwaitUnsafeOnCompleted,
                                // because the continuation may run MoveNext on another thread
                                // immediately.
                                State = 0;
                                BoolAwaiter = pendingAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref pendingAwaiter, ref this);
                                return;
                            }
                        }

                        fetched = pendingAwaiter.GetResult();
                        if (fetched)
                        {
                            // Cancellation is checked here only before the fetch starts; a
                            // cancellation that arrives during the fetch is handled by the check
                            // further down instead.
                            Token.ThrowIfCancellationRequested();
                            // GetCurrentPaymentDetailsWithTokenAsync is passed to the store as the
                            // producer for this key, together with the token.
                            detailsAwaiter = owner.transactionStore.Value.GetAsync<PaymentDetails3>(StringTable3.GetString(57548), owner.GetCurrentPaymentDetailsWithTokenAsync, Token).GetAwaiter();
                            if (!detailsAwaiter.IsCompleted)
                            {
                                State = 1;
                                CentreAwaiter = detailsAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref detailsAwaiter, ref this);
                                return;
                            }
                        }
                    }

                    // When no payment is pending, nothing is fetched or changed and the task still
                    // completes successfully.
                    if (fetched)
                    {
                        PaymentDetails3 result = detailsAwaiter.GetResult();
                        bool changed;
                        // With no previous value, any non-null result counts as a change, while a
                        // null result counts as none. With a previous value, the comparison uses
                        // PaymentDetails3.Equals.
                        if (owner.currentAccount != null)
                        {
                            changed = !owner.currentAccount.Equals(result);
                        }
                        else
                        {
                            changed = result != null;
                        }

                        // A result that arrives after cancellation is thrown away, even though it
                        // was fetched.
                        if (!Token.IsCancellationRequested && changed)
                        {
                            owner.currentAccount = result;
                            // Subscribers receive the repository itself, so they read the new
                            // currentAccount from it.
                            owner.messenger.Value.Send(new AlertWrapper(owner));
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any exception, including OperationCanceledException from
                    // ThrowIfCancellationRequested, faults the returned task rather than escaping
                    // to the caller.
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
        private struct LoadCentresAsyncState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public CancellationToken Token;

            public CentreRepository Owner;

            private TaskAwaiter<ScheduledPaymentAmount[]> CentresAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                TaskAwaiter<ScheduledPaymentAmount[]> awaiter;
                int state = State;
                CentreRepository owner = Owner;
                try
                {
                    if (state != 0)
                    {
                        Token.ThrowIfCancellationRequested();
                        // The store receives a key, GetPaymentRecordsAsync as the producer, a
                        // 30-second TimeSpan and the token.
                        awaiter = owner.transactionStore.Value.GetAsync<ScheduledPaymentAmount[]>(StringTable3.GetString(58297), owner.GetPaymentRecordsAsync, TimeSpan.FromSeconds(30.0), Token).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            State = 0;
                            CentresAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = CentresAwaiter;
                        CentresAwaiter = default(TaskAwaiter<ScheduledPaymentAmount[]>);
                        state = -1;
                        State = -1;
                    }

                    ScheduledPaymentAmount[] result = awaiter.GetResult();
                    // Results that arrive after cancellation leave paymentFrequencies untouched.
                    if (!Token.IsCancellationRequested)
                    {
                        ScheduledPaymentAmount[] paymentFrequencies = owner.paymentFrequencies;
                        // Arrays do not override Equals, so this compares references. Any new
                        // array instance therefore replaces the field, and assignment is skipped
                        // only when the store returns the same instance.
                        if (paymentFrequencies == null || !paymentFrequencies.Equals(result))
                        {
                            owner.paymentFrequencies = result;
                        }
                    }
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
        private struct ReleaseLockAsyncState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public CentreRepository Owner;

            private TaskAwaiter Awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                CentreRepository owner = Owner;
                try
                {
                    TaskAwaiter awaiter;
                    if (state != 0)
                    {
                        // The gate is acquired and then immediately released, so this task
                        // finishes only after the gate has become free, and its count ends where
                        // it started.
                        awaiter = owner.gate.WaitAsync().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            State = 0;
                            Awaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = Awaiter;
                        Awaiter = default(TaskAwaiter);
                        state = -1;
                        State = -1;
                    }

                    awaiter.GetResult();
                    // Release runs only after the wait succeeded; if the wait faults, the catch
                    // below skips it, so no extra release is made.
                    owner.gate.Release();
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
                // Forwards the boxed copy to the builder so later continuations run on that single
                // instance.
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
