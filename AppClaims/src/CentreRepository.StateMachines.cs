/*
 * Runs several of CentreRepository's asynchronous payment operations as hand-built state machines
 * driven by AsyncTaskMethodBuilder. Each struct keeps an integer State: -1 means running or not
 * yet started, a non-negative value names the awaiter it is suspended on, and -2 means finished.
 * When an awaited task is not yet complete, MoveNext stores the awaiter, records the state and
 * registers itself as the continuation, then returns; the next call to MoveNext picks up from that
 * stored awaiter. A result or exception is handed to the builder, which completes the Task
 * returned to callers. The arrears, catch-up and payment-option refresh operations each cancel and
 * replace their own CancellationTokenSource on the owner, so a newer call cancels an older
 * in-flight call of the same kind.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    internal sealed partial class CentreRepository : IPaymentService, IDisposable
    {
        /// <summary>
        /// Builder.Start runs MoveNext at once on the calling thread until the first await that is
        /// not already complete, so sync and even load may have finished before the Task is
        /// returned; State -1 marks a fresh start.
        /// </summary>
        private System.Threading.Tasks.Task<PaymentDetails2> EnsureTokenValidationOrRefreshAsync()
        {
            var machine = new CancellableRefreshStateMachine { Owner = this, State = -1, Builder = AsyncTaskMethodBuilder<PaymentDetails2>.Create() };
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Passes the caller's token straight to the direct-debit fetch; unlike the arrears,
        /// catch-up and refresh paths, this one cancels no earlier request.
        /// </summary>
        private System.Threading.Tasks.Task<PaymentDetails2> UpdateCogAndPaymentMethodAsync(CancellationToken cancellationToken)
        {
            var machine = new CurrentDirectDebitStateMachine { Owner = this, CancellationToken = cancellationToken, State = -1, Builder = AsyncTaskMethodBuilder<PaymentDetails2>.Create() };
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Decides whether a direct-debit action may go ahead: true to proceed, false after a
        /// dialog has been shown. State 0 waits on payment details, state 1 on the technical-issues
        /// dialog, state 2 on the done message.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CheckUserDirectDebitDetailsStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<bool> Builder;

            public CentreRepository Owner;

            /// <summary>
            /// Holds the details awaiter across a suspension in state 0; it is reset to default on
            /// resume so the struct no longer references the finished task.
            /// </summary>
            private TaskAwaiter<PaymentDetails3> paymentAwaiter;

            /// <summary>
            /// Shared by states 1 and 2, because both dialogs end in the same way with a false
            /// result.
            /// </summary>
            private TaskAwaiter dialogAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                CentreRepository owner = Owner;
                bool result;
                try
                {
                    // Resuming after either dialog: GetResult rethrows any dialog failure into the
                    // catch below; otherwise the answer is false whichever dialog was shown.
                    if (State == 1 || State == 2)
                    {
                        TaskAwaiter pendingDialog = dialogAwaiter;
                        dialogAwaiter = default(TaskAwaiter);
                        State = -1;
                        pendingDialog.GetResult();
                        result = false;
                    }
                    else
                    {
                        TaskAwaiter<PaymentDetails3> detailsTask;
                        if (State == 0)
                        {
                            detailsTask = paymentAwaiter;
                            paymentAwaiter = default(TaskAwaiter<PaymentDetails3>);
                            State = -1;
                        }
                        else
                        {
                            // Fresh entry: fetch the details, and if the task is already complete
                            // carry on synchronously without suspending.
                            detailsTask = owner.GetCurrentPaymentDetailsAsync().GetAwaiter();
                            if (!detailsTask.IsCompleted)
                            {
                                State = 0;
                                paymentAwaiter = detailsTask;
                                // State and awaiter are written before this call because the
                                // builder resumes its own copy of the struct, which must already
                                // carry them when MoveNext runs again.
                                Builder.AwaitUnsafeOnCompleted(ref detailsTask, ref this);
                                return;
                            }
                        }

                        PaymentDetails3 details = detailsTask.GetResult();
                        // The arrears flag comes from configuration, not from the fetched details;
                        // null details make the option and both dates null.
                        bool? isInArrears = owner.configurationProvider.Value.IsInArrears;
                        PaymentOption? paymentOption = details?.PaymentOption;
                        DateTime? datePaidTo = details?.DatePaidTo;
                        DateTime? nextPaymentDueDate = details?.NextPaymentDueDate;

                        // Any option other than direct debit lets the user proceed, including null
                        // details, since a null option compares unequal.
                        if (paymentOption != PaymentOption.DirectDebit)
                        {
                            result = true;
                        }
                        else if (!datePaidTo.HasValue || !nextPaymentDueDate.HasValue || !isInArrears.HasValue)
                        {
                            // A direct-debit user with either date or the arrears flag missing
                            // gets the technical-issues dialog and a false result.
                            TaskAwaiter technicalIssues = owner.paymentRepository.Value.ShowTechnicalIssuesDialogAsync(null).GetAwaiter();
                            if (!technicalIssues.IsCompleted)
                            {
                                SuspendOnDialog(technicalIssues, 1);
                                return;
                            }

                            technicalIssues.GetResult();
                            result = false;
                        }
                        else if (isInArrears.Value)
                        {
                            // Being in arrears lets the user proceed whatever the dates say.
                            result = true;
                        }
                        else
                        {
                            // Example with today's UTC date 10 Mar: paid-to 12 Mar and due 12 Mar
                            // give sameDay with the due date not passed, so alreadyDone; paid-to
                            // 20 Mar and due 15 Mar give paidAhead; paid-to 1 Mar and due 5 Mar
                            // give neither, so the result is true.
                            bool sameDay = DateTime.Equals(datePaidTo.Value.Date, nextPaymentDueDate.Value.Date);
                            // Only today's date is taken in UTC; the stored dates are compared by
                            // their Date part as they are, with no time-zone conversion.
                            bool dueNotPassed = nextPaymentDueDate.Value.Date >= DateTime.UtcNow.Date;
                            bool paidToNotPassed = datePaidTo.Value.Date >= DateTime.UtcNow.Date;
                            bool alreadyDone = dueNotPassed && sameDay;
                            // This comparison uses the full values including time of day, unlike
                            // the date-only checks above, so equal dates with different times can
                            // still count as paid ahead.
                            bool paidAhead = (dueNotPassed || paidToNotPassed) && datePaidTo.Value > nextPaymentDueDate.Value;

                            if (!alreadyDone && !paidAhead)
                            {
                                result = true;
                            }
                            else
                            {
                                // The analytics event is logged before the done message is shown,
                                // so it is recorded even if the dialog later fails.
                                owner.analyticsTracker.Value.LogEvent(StringTable.Text283, null, false, false, null);
                                TaskAwaiter doneMessage = owner.paymentRepository.Value.ShowMessage(AppResources.DirectDebitDoneAlertBody, AppResources.DirectDebitDoneAlertTitle).GetAwaiter();
                                if (!doneMessage.IsCompleted)
                                {
                                    SuspendOnDialog(doneMessage, 2);
                                    return;
                                }

                                doneMessage.GetResult();
                                result = false;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // State -2 marks completion; an exception from the fetch, the configuration
                    // read or a dialog faults the returned task.
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult(result);
            }

            /// <summary>
            /// Records the resume state and awaiter, then registers the continuation; callers
            /// return straight after so no further code runs in this pass.
            /// </summary>
            private void SuspendOnDialog(TaskAwaiter awaiter, int nextState)
            {
                State = nextState;
                dialogAwaiter = awaiter;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
            }

            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Marks two transaction-store keys expired in sequence: the second call starts only after
        /// the first completes, and an exception from the first skips the second. State 0 waits on
        /// the first, state 1 on the second.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct ExpireCacheStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public CentreRepository Owner;

            private TaskAwaiter expiryAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                CentreRepository owner = Owner;
                try
                {
                    TaskAwaiter awaiter;
                    // Resumed after the second expiry: go straight to its GetResult at the end.
                    if (State == 1)
                    {
                        awaiter = expiryAwaiter;
                        expiryAwaiter = default(TaskAwaiter);
                        State = -1;
                    }
                    else
                    {
                        // Resumed after the first expiry: complete it below, then start the
                        // second.
                        if (State == 0)
                        {
                            awaiter = expiryAwaiter;
                            expiryAwaiter = default(TaskAwaiter);
                            State = -1;
                        }
                        else
                        {
                            awaiter = owner.transactionStore.Value.SetExpiredAsync(new string[]
                            {
                                "LogMonitoring"
                            }).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                Suspend(awaiter, 0);
                                return;
                            }
                        }

                        // Rethrows any failure of the first expiry before the second is attempted.
                        awaiter.GetResult();
                        awaiter = owner.transactionStore.Value.SetExpiredAsync(new string[]
                        {
                            "CUAppLogMonitoring"
                        }).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            Suspend(awaiter, 1);
                            return;
                        }
                    }

                    // Every path reaches this with the second expiry's awaiter, so any failure of
                    // that call surfaces here.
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

            /// <summary>
            /// Stores the awaiter in the single shared field; this works because only one expiry is
            /// ever pending at a time.
            /// </summary>
            private void Suspend(TaskAwaiter awaiter, int nextState)
            {
                State = nextState;
                expiryAwaiter = awaiter;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
            }

            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Fetches arrears details up to the given date for the configured membership; with no
        /// membership id the result is null and the API is not called.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct ArrearsDetailsStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<AccountBalance> Builder;

            public CentreRepository Owner;

            /// <summary>
            /// Copied into the request unchanged as a string.
            /// </summary>
            public string ArrearsUptoDate;

            private TaskAwaiter<AccountBalance> detailsAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                CentreRepository owner = Owner;
                AccountBalance result;
                try
                {
                    TaskAwaiter<AccountBalance> awaiter;
                    if (State == 0)
                    {
                        awaiter = detailsAwaiter;
                        detailsAwaiter = default(TaskAwaiter<AccountBalance>);
                        State = -1;
                        result = awaiter.GetResult();
                    }
                    else
                    {
                        long? membershipId = owner.configurationProvider.Value.MembershipId;
                        if (!membershipId.HasValue)
                        {
                            result = null;
                        }
                        else
                        {
                            // Cancels any arrears request still running from an earlier call and
                            // installs a new source, so only the newest call holds a live token.
                            owner.cancelDirectDebitChecks?.Cancel();
                            owner.cancelDirectDebitChecks = new CancellationTokenSource();

                            CancellationToken token = owner.cancelDirectDebitChecks.Token;
                            ArrearsStatus request = new ArrearsStatus
                            {
                                MembershipId = owner.configurationProvider.Value.MembershipId.Value,
                                ArrearsUptoDate = ArrearsUptoDate
                            };
                            // If this call is itself superseded before the API finishes, its token
                            // is cancelled and what the task reports depends on how the API
                            // handles cancellation.
                            awaiter = owner.paymentApi.Value.GetArrearsDetailsAsync(request, token).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                State = 0;
                                detailsAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }

                            result = awaiter.GetResult();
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
                Builder.SetResult(result);
            }

            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Asks the payment API for the catch-up balance for a catch-up date and a new scheduled
        /// payment date; with no membership id the result is null and the API is not called.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CatchupPaymentStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<CatchUpBalance> Builder;

            public CentreRepository Owner;

            public DateTime CatchupDate;

            public DateTime NewScheduledDate;

            private TaskAwaiter<CatchUpBalance> calculatorAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                CentreRepository owner = Owner;
                CatchUpBalance result;
                try
                {
                    TaskAwaiter<CatchUpBalance> awaiter;
                    if (State == 0)
                    {
                        awaiter = calculatorAwaiter;
                        calculatorAwaiter = default(TaskAwaiter<CatchUpBalance>);
                        State = -1;
                        result = awaiter.GetResult();
                    }
                    else
                    {
                        long? membershipId = owner.configurationProvider.Value.MembershipId;
                        if (!membershipId.HasValue)
                        {
                            result = null;
                        }
                        else
                        {
                            // Uses its own source, separate from the arrears one, so a catch-up
                            // calculation cancels only an earlier catch-up calculation.
                            owner.cancelCatchupCalculation?.Cancel();
                            owner.cancelCatchupCalculation = new CancellationTokenSource();

                            CancellationToken token = owner.cancelCatchupCalculation.Token;
                            // The catch-up date is wrapped as nullable but always has a value in
                            // this request.
                            PaymentDateChange request = new PaymentDateChange
                            {
                                CatchupPaymentDate = new DateTime?(CatchupDate),
                                NewScheduledPaymentDate = NewScheduledDate
                            };
                            awaiter = owner.paymentApi.Value.CatchupPaymentCalculatorAsync(membershipId.Value, request, token).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                State = 0;
                                calculatorAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }

                            result = awaiter.GetResult();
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
                Builder.SetResult(result);
            }

            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Syncs payments, replaces the feature-check source, then loads payment options, and
        /// returns owner.currentOption as it stands afterwards. State 0 waits on the sync, state 1
        /// on the load.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CancellableRefreshStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<PaymentDetails2> Builder;

            public CentreRepository Owner;

            private TaskAwaiter refreshAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                CentreRepository owner = Owner;
                PaymentDetails2 result;
                try
                {
                    // State 1 means resuming inside the load step; the sync and the source
                    // replacement already happened in an earlier pass and must not run again.
                    if (State != 1)
                    {
                        TaskAwaiter syncAwaiter;
                        if (State == 0)
                        {
                            syncAwaiter = refreshAwaiter;
                            refreshAwaiter = default(TaskAwaiter);
                            State = -1;
                        }
                        else
                        {
                            syncAwaiter = owner.SyncPaymentsAsync().GetAwaiter();
                            if (!syncAwaiter.IsCompleted)
                            {
                                Suspend(syncAwaiter, 0);
                                return;
                            }
                        }

                        syncAwaiter.GetResult();
                        // The source is replaced only after the sync, so a cancel issued by a
                        // newer refresh during this call's sync hits the source it replaces, not
                        // the one this load will use.
                        owner.cancelPaymentFeatureCheck?.Cancel();
                        owner.cancelPaymentFeatureCheck = new CancellationTokenSource();
                    }

                    // Only the load step swallows cancellation: a load cancelled by a newer
                    // refresh still completes this task normally, while a failure or cancellation
                    // during sync faults it.
                    try
                    {
                        TaskAwaiter loadAwaiter;
                        if (State != 1)
                        {
                            loadAwaiter = owner.LoadPaymentOptionsAsync(owner.cancelPaymentFeatureCheck.Token).GetAwaiter();
                            if (!loadAwaiter.IsCompleted)
                            {
                                Suspend(loadAwaiter, 1);
                                return;
                            }
                        }
                        else
                        {
                            // The resume path sits inside the same try so that resuming in state 1
                            // still passes through the OperationCanceledException handler.
                            loadAwaiter = refreshAwaiter;
                            refreshAwaiter = default(TaskAwaiter);
                            State = -1;
                        }

                        loadAwaiter.GetResult();
                    }
                    catch (OperationCanceledException)
                    {
                    }

                    // The result is whatever owner.currentOption holds after the load step,
                    // whether that step finished or was cancelled.
                    result = owner.currentOption;
                }
                catch (Exception exception)
                {
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult(result);
            }

            private void Suspend(TaskAwaiter awaiter, int nextState)
            {
                State = nextState;
                refreshAwaiter = awaiter;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
            }

            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Fetches the current direct-debit details for the membership and logged-in person with
        /// the token passed in; the result is null when either id is missing.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CurrentDirectDebitStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<PaymentDetails2> Builder;

            public CentreRepository Owner;

            public CancellationToken CancellationToken;

            private TaskAwaiter<PaymentDetails2> directDebitAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                CentreRepository owner = Owner;
                PaymentDetails2 result;
                try
                {
                    TaskAwaiter<PaymentDetails2> awaiter;
                    if (State == 0)
                    {
                        awaiter = directDebitAwaiter;
                        directDebitAwaiter = default(TaskAwaiter<PaymentDetails2>);
                        State = -1;
                        result = awaiter.GetResult();
                    }
                    else
                    {
                        long? membershipId = owner.configurationProvider.Value.MembershipId;
                        // Membership is dereferenced directly; if it is null, the exception is
                        // caught below and faults the returned task.
                        long? personId = owner.configurationProvider.Value.Membership.LoggedInPersonId;
                        if (!membershipId.HasValue || !personId.HasValue)
                        {
                            result = null;
                        }
                        else
                        {
                            // Runs with the caller's token only; no source on the owner is
                            // cancelled or replaced here.
                            awaiter = owner.paymentApi.Value.GetCurrentDirectDebitDetailsAsync(membershipId.Value, personId.Value, CancellationToken).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                State = 0;
                                directDebitAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }

                            result = awaiter.GetResult();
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
                Builder.SetResult(result);
            }

            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
