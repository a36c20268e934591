/*
 * Holds the resumable steps behind HomeCoverViewModel's asynchronous operations. Each struct
 * implements IAsyncStateMachine and keeps a State value: -1 while running, 0 while suspended at an
 * await, and -2 once finished. It also holds a method builder that owns the result. CoverContext
 * and AddItemContext capture the controller plus one argument, start their machine and return the
 * builder's Task. Every MoveNext either calls into the controller or reads back a saved awaiter,
 * and it routes exceptions into the builder instead of throwing. ReorderItemStateMachine moves or
 * removes a group's entry in HomeScreenItems under refreshLock, and AddActionsStateMachine awaits
 * each covered member in turn.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        partial struct PublishUpdatesStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
        {
            /// <summary>
            /// Entered once at start and, if ProcessRequestAsync(SortOrder2.Option1) did not finish
            /// synchronously, once more on resumption. A State of 0 marks that second entry, which
            /// reads the saved awaiter instead of calling ProcessRequestAsync again.
            /// </summary>
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int num = State;
                HomeCoverViewModel controller = Controller;
                try
                {
                    global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                    if (num != 0)
                    {
                        awaiter = controller.ProcessRequestAsync(SortOrder2.Option1).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            // Setting State to 0 before registering the continuation is what sends
                            // the resumed call into the else branch. Copying the awaiter into the
                            // field keeps it alive after the local goes out of scope on return.
                            num = (State = 0);
                            this.awaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.awaiter;
                        // Resetting the field stops the machine from holding the finished awaiter,
                        // and State returns to -1 to mark it running again.
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        num = (State = -1);
                    }
                    // GetResult rethrows any exception or cancellation from the awaited task, so
                    // it reaches the catch below and faults this machine's Task.
                    awaiter.GetResult();
                }
                catch (global::System.Exception exception)
                {
                    // SetException places the exception on the returned Task; whoever resumed the
                    // machine does not see it thrown.
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHidden]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                // Associates the builder with the boxed copy of this machine; nothing else happens
                // here.
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// IsFolderItem and IsAppTileItem are instance methods, so Instance gives them one shared
        /// receiver. The two static Func fields have the matching delegate shape.
        /// </summary>
        [global::System.Serializable]
        sealed class CachedPredicates
        {
            public static readonly HomeCoverViewModel.CachedPredicates Instance = new HomeCoverViewModel.CachedPredicates();

            /// <summary>
            /// A static delegate slot with the signature of IsFolderItem; it starts out null until
            /// something assigns it.
            /// </summary>
            public static global::System.Func<HomeScreenItemBase, bool> FolderFilter;

            public static global::System.Func<HomeScreenItemBase, bool> TileFilter;

            internal bool IsFolderItem(HomeScreenItemBase item)
            {
                // True for HeaderScreenItem and its subclasses; a null item gives false because
                // the is test fails on null.
                return item is HeaderScreenItem;
            }

            internal bool IsAppTileItem(HomeScreenItemBase item)
            {
                // True for FooterScreenItem and its subclasses, and false for null.
                return item is FooterScreenItem;
            }
        }

        /// <summary>
        /// Carries the controller and a date so RefreshByDateAsync takes no parameters. Both fields
        /// must be set before that call.
        /// </summary>
        sealed class CoverContext
        {
            public HomeCoverViewModel Controller;

            /// <summary>
            /// Must hold a value when the machine runs: reading Value on an empty DateTime? throws
            /// InvalidOperationException. The catch turns that into a faulted Task rather than a
            /// direct throw.
            /// </summary>
            public DateTime? RefreshDate;

            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(CoverContext.RefreshByDateStateMachine))]
            internal Task RefreshByDateAsync()
            {
                // The machine starts with State -1. Start runs MoveNext inline up to the first
                // incomplete await, so the returned Task may already be complete.
                RefreshByDateStateMachine stateMachine = default(RefreshByDateStateMachine);
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Context = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            /// <summary>
            /// Auto layout lets the runtime order the fields freely; nothing here depends on their
            /// order.
            /// </summary>
            [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
            struct RefreshByDateStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                public int State;

                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

                public CoverContext Context;

                /// <summary>
                /// Holds the pending ApplyTimestampAsync await only while State is 0.
                /// </summary>
                private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    int num = State;
                    CoverContext context = Context;
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                        if (num != 0)
                        {
                            // The date is read only on the first entry; a resumed run never
                            // touches RefreshDate again.
                            awaiter = context.Controller.ApplyTimestampAsync(context.RefreshDate!.Value).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                num = (State = 0);
                                this.awaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            num = (State = -1);
                        }
                        // A failure inside ApplyTimestampAsync surfaces here and faults the Task
                        // returned by RefreshByDateAsync.
                        awaiter.GetResult();
                    }
                    catch (global::System.Exception exception)
                    {
                        State = -2;
                        Builder.SetException(exception);
                        return;
                    }
                    State = -2;
                    Builder.SetResult();
                }

                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                    Builder.SetStateMachine(stateMachine);
                }
            }
        }

        /// <summary>
        /// Pairs a HomeScreenItem with the controller so AddItemAsync can forward the item to the
        /// controller's AddItemAsync(HomeScreenItem).
        /// </summary>
        sealed class AddItemContext
        {
            public HomeScreenItem Holder;

            public HomeCoverViewModel Controller;

            [global::System.Runtime.CompilerServices.AsyncStateMachine(typeof(AddItemContext.AddItemStateMachine))]
            internal Task AddItemAsync()
            {
                // Uses the same start-up as RefreshByDateAsync: State -1, an inline Start, and the
                // builder's Task returned even if the controller call finished synchronously.
                AddItemStateMachine stateMachine = default(AddItemStateMachine);
                stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
                stateMachine.Context = this;
                stateMachine.State = -1;
                stateMachine.Builder.Start(ref stateMachine);
                return stateMachine.Builder.Task;
            }

            [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
            struct AddItemStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
            {
                public int State;

                public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

                public AddItemContext Context;

                private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

                void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
                {
                    int num = State;
                    AddItemContext context = Context;
                    try
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                        if (num != 0)
                        {
                            // Holder is passed unchanged; the controller method receives whatever
                            // value it holds, including null.
                            awaiter = context.Controller.AddItemAsync(context.Holder).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                num = (State = 0);
                                this.awaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            num = (State = -1);
                        }
                        // Completion or failure of the controller's task becomes completion or
                        // failure of this Task.
                        awaiter.GetResult();
                    }
                    catch (global::System.Exception exception)
                    {
                        State = -2;
                        Builder.SetException(exception);
                        return;
                    }
                    State = -2;
                    Builder.SetResult();
                }

                [global::System.Diagnostics.DebuggerHidden]
                void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
                {
                    Builder.SetStateMachine(stateMachine);
                }
            }
        }

        /// <summary>
        /// Awaits AddActionsIfNeededAsync on each AlertingItem in controller.coveredMembers.Value
        /// in turn, never starting the next one before the previous finishes. When coveredMembers
        /// is null, the machine completes at once and does nothing.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        struct AddActionsStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;

            public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

            public HomeCoverViewModel Controller;

            /// <summary>
            /// A field rather than a local, because the loop spans suspensions and must continue
            /// from the same position after each resumption.
            /// </summary>
            private global::System.Collections.Generic.IEnumerator<AlertingItem> enumerator;

            private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int num = State;
                HomeCoverViewModel controller = Controller;
                try
                {
                    // A resumed run (num 0) skips the null check and the enumerator creation,
                    // reusing the enumerator stored before suspending.
                    if (num == 0 || controller.coveredMembers != null)
                    {
                        if (num != 0)
                        {
                            enumerator = controller.coveredMembers.Value.GetEnumerator();
                        }
                        try
                        {
                            global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                            if (num == 0)
                            {
                                awaiter = this.awaiter;
                                this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                                num = (State = -1);
                                // Finishes the await that was pending at suspension; the loop then
                                // moves on to the next member.
                                awaiter.GetResult();
                            }
                            while (enumerator.MoveNext())
                            {
                                // For example, with three members where only the second returns an
                                // incomplete task, the first completes inline, the machine
                                // suspends on the second, and the resumed run continues with the
                                // third.
                                awaiter = enumerator.Current.AddActionsIfNeededAsync().GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    num = (State = 0);
                                    this.awaiter = awaiter;
                                    Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                                awaiter.GetResult();
                            }
                        }
                        finally
                        {
                            // num is 0 only when leaving to suspend, so the enumerator survives
                            // the await. It is disposed when the loop ends or an exception
                            // escapes.
                            if (num < 0 && enumerator != null)
                            {
                                enumerator.Dispose();
                            }
                        }
                        // Clears the field so the finished machine holds no enumerator.
                        enumerator = null;
                    }
                }
                catch (global::System.Exception exception)
                {
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHidden]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Asks IsItemEnabledAsync about Holder and calls InsertItem(Holder) only when the answer
        /// is true. A false result completes the Task without changing anything.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        struct RemoveIfPresentStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;

            public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

            public HomeCoverViewModel Controller;

            public HomeScreenItem Holder;

            /// <summary>
            /// Typed awaiter, because the awaited call yields the bool that decides whether to
            /// insert.
            /// </summary>
            private global::System.Runtime.CompilerServices.TaskAwaiter<bool> awaiter;

            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int num = State;
                HomeCoverViewModel controller = Controller;
                try
                {
                    global::System.Runtime.CompilerServices.TaskAwaiter<bool> awaiter;
                    if (num != 0)
                    {
                        awaiter = controller.IsItemEnabledAsync(Holder).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            this.awaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter<bool>);
                        num = (State = -1);
                    }
                    // The bool is read on whichever entry finds the await complete, either inline
                    // or after resumption.
                    if (awaiter.GetResult())
                    {
                        controller.InsertItem(Holder);
                    }
                }
                catch (global::System.Exception exception)
                {
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHidden]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Moves or removes one AlertingItem's home-screen entry while holding refreshLock. Because
        /// it uses AsyncVoidMethodBuilder, no Task exists for a caller to await or to observe
        /// exceptions through.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        struct ReorderItemStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;

            public global::System.Runtime.CompilerServices.AsyncVoidMethodBuilder Builder;

            /// <summary>
            /// An untyped argument. Anything that is not an AlertingItem, including null, ends the
            /// run at once without taking the lock.
            /// </summary>
            public object Input;

            public HomeCoverViewModel Controller;

            /// <summary>
            /// Stored as a field so the cast result survives the wait for refreshLock.
            /// </summary>
            private AlertingItem group;

            private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                int num = State;
                HomeCoverViewModel controller = Controller;
                try
                {
                    if (num != 0)
                    {
                        group = Input as AlertingItem;
                    }
                    if (group != null)
                    {
                        global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                        if (num != 0)
                        {
                            // Acquires refreshLock before touching HomeScreenItems, so this
                            // reorder does not interleave with other holders of the same lock.
                            awaiter = controller.refreshLock.WaitAsync().GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                num = (State = 0);
                                this.awaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            num = (State = -1);
                        }
                        awaiter.GetResult();
                        try
                        {
                            // The current collection is edited in place and copied into a new
                            // instance afterwards.
                            ObservableCollection<HomeScreenItemBase> observableCollection = controller.HomeScreenItems;
                            if (group.IsVisible)
                            {
                                // The search starts at offset 1 plus both counts. For example,
                                // urgentItemCount 2 and otherItemCount 3 give a starting index of
                                // 6.
                                int num2 = 1 + controller.urgentItemCount + controller.otherItemCount;
                                global::System.Collections.Generic.IEnumerator<AlertingItem> enumerator = controller.coveredMembers.Value.GetEnumerator();
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        AlertingItem current = enumerator.Current;
                                        if (current == group)
                                        {
                                            HomeScreenItem item = group.HomeScreenItem;
                                            // The index was counted before this removal. Insert
                                            // throws ArgumentOutOfRangeException if it exceeds the
                                            // count left after removal, and the catch hands that
                                            // exception to the builder.
                                            observableCollection.Remove(item);
                                            observableCollection.Insert(num2, item);
                                            break;
                                        }
                                        // Each visible member ahead of the group pushes the target
                                        // one slot later, unless the entry now at the target is a
                                        // FooterScreenItem. Past the end, ElementAtOrDefault gives
                                        // null, which is not a footer, so the index still
                                        // advances. Starting at 6, with two visible members before
                                        // the group and no footer at 6 or 7, the item lands at 8.
                                        if (current.IsVisible && !(System.Linq.Enumerable.ElementAtOrDefault(observableCollection, num2) is FooterScreenItem))
                                        {
                                            num2++;
                                        }
                                    }
                                }
                                finally
                                {
                                    // The loop has no await, so the guard only separates
                                    // suspension from exit; on normal exit or an exception with
                                    // num negative, the enumerator is disposed.
                                    if (num < 0 && enumerator != null)
                                    {
                                        enumerator.Dispose();
                                    }
                                }
                            }
                            else
                            {
                                // A hidden group loses its entry. Remove changes nothing if the
                                // item is not in the collection.
                                observableCollection.Remove(group.HomeScreenItem);
                            }
                            // Assigns a new collection instance holding the same items in their
                            // new order, so readers of HomeScreenItems get a different object from
                            // the one just edited.
                            controller.HomeScreenItems = new ObservableCollection<HomeScreenItemBase>(observableCollection);
                        }
                        finally
                        {
                            if (num < 0)
                            {
                                // Once the lock has been acquired, it is released on both normal
                                // completion and exception. The guard would skip the release only
                                // when leaving to suspend, and no await follows the wait.
                                controller.refreshLock.Release();
                            }
                        }
                    }
                }
                catch (global::System.Exception exception)
                {
                    State = -2;
                    // Clears group so the finished machine keeps no reference to the item.
                    group = null;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                group = null;
                Builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHidden]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        partial struct CancelableLoadStateMachine
        {
            public int State;

            /// <summary>
            /// Produces a Task&lt;bool&gt;, so this machine finishes with SetResult(bool) rather
            /// than the plain SetResult of the others.
            /// </summary>
            public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder<bool> Builder;

            public HomeCoverViewModel Controller;

            /// <summary>
            /// The token is kept inside the machine so it is still available after each suspension.
            /// </summary>
            private CancellationToken cancellationToken;

            /// <summary>
            /// Holds a pending await with a bool result while the machine is suspended on it.
            /// </summary>
            private global::System.Runtime.CompilerServices.TaskAwaiter<bool> enabledAwaiter;

            /// <summary>
            /// A Policy2 value kept across awaits so later steps can still use it after resumption.
            /// </summary>
            private Policy2 item;

            /// <summary>
            /// Each awaiter field matches one awaited result type (Policy2, bool?, none,
            /// DateTime?), because a field can hold only an awaiter of its exact type.
            /// </summary>
            private global::System.Runtime.CompilerServices.TaskAwaiter<Policy2> policyAwaiter;

            private global::System.Runtime.CompilerServices.TaskAwaiter<bool?> boolAwaiter;

            private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

            private global::System.Runtime.CompilerServices.TaskAwaiter<DateTime?> dateAwaiter;
        }
    }
}
