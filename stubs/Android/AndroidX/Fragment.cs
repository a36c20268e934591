// Stand-in for AndroidX.Fragment.App (Fragment, FragmentManager, FragmentTransaction, DialogFragment,
// FragmentActivity): fragments move through their lifecycle with the host, transactions run on the main thread,
// the back stack reverses them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Lifecycle;
using LifecycleState = AndroidX.Lifecycle.Lifecycle.State;

namespace AndroidX.Fragment.App
{
    internal enum FragmentState
    {
        Initializing = 0,
        Created = 1,
        ViewCreated = 2,
        Started = 3,
        Resumed = 4,
    }

    public partial class Fragment : ILifecycleOwner
    {
        internal FragmentState State;
        internal int ContainerId;
        internal bool Added;
        private LayoutInflater inflater;

        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        public View View { get; private set; }
        public FragmentActivity Activity => Host;
        public Context Context => Host;
        internal FragmentActivity Host => Manager?.HostActivity;
        internal FragmentManager Manager { get; set; }
        public FragmentManager ParentFragmentManager => Manager ?? throw new InvalidOperationException("Fragment " + GetType().Name + " not associated with a fragment manager.");
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager(this);
        private FragmentManager childManager;
        public Fragment ParentFragment => Manager?.ParentFragment;
        public bool IsAdded => Added && Host != null;
        public bool IsDetached { get; private set; }
        public bool IsHidden { get; private set; }
        public bool IsRemoving { get; internal set; }
        public bool IsResumed => State == FragmentState.Resumed;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible && View.IsAttachedToWindow;
        /// <summary>
        /// Always false in this stub, unlike AndroidX, where a fragment reports true once its
        /// manager has saved state.
        /// </summary>
        public bool IsStateSaved => false;
        public bool IsInLayout => false;
        public bool RetainInstance { get; set; }
        public bool UserVisibleHint { get; set; } = true;
        public bool HasOptionsMenu { get; set; }
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }
        public Android.Content.Res.Resources Resources => RequireContext().Resources;
        public LayoutInflater LayoutInflater => inflater ??= OnGetLayoutInflater(null);
        public AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle ??= new AndroidX.Lifecycle.Lifecycle();
        private AndroidX.Lifecycle.Lifecycle lifecycle;
        /// <summary>
        /// Returns the fragment itself in this stub, so view observers follow the fragment's
        /// lifecycle. AndroidX gives a separate owner that exists only while the view exists, and
        /// throws when there is no view.
        /// </summary>
        public ILifecycleOwner ViewLifecycleOwner => this;
        public Java.Lang.Object EnterTransition { get; set; }
        public Java.Lang.Object ExitTransition { get; set; }
        public Java.Lang.Object ReturnTransition { get; set; }
        public Java.Lang.Object ReenterTransition { get; set; }
        public Java.Lang.Object SharedElementEnterTransition { get; set; }
        public Java.Lang.Object SharedElementReturnTransition { get; set; }

        public virtual void OnAttach(Context context) { }
        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnAttachFragment(Fragment childFragment) { }
        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState) => LayoutInflater.ForFragment(RequireContext(), this);

        /// <summary>The frame a layout's &lt;fragment&gt; element made for this fragment.</summary>
        internal ViewGroup LayoutContainer { get; set; }

        public FragmentActivity RequireActivity() => Activity ?? throw new InvalidOperationException("Fragment " + GetType().Name + " not attached to an activity.");
        public Context RequireContext() => Context ?? throw new InvalidOperationException("Fragment " + GetType().Name + " not attached to a context.");
        public View RequireView() => View ?? throw new InvalidOperationException("Fragment " + GetType().Name + " did not return a View from onCreateView() or this was called before onCreateView().");
        public Bundle RequireArguments() => Arguments ?? throw new InvalidOperationException("Fragment " + GetType().Name + " does not have any arguments.");
        public Fragment RequireParentFragment() => ParentFragment ?? throw new InvalidOperationException("Fragment " + GetType().Name + " is not a child Fragment.");
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetString(resId);
        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
        public virtual void SetMenuVisibility(bool menuVisible) { }
        public void SetTargetFragment(Fragment fragment, int requestCode) { TargetFragment = fragment; TargetRequestCode = requestCode; }
        public void StartActivity(Intent intent) => RequireContext().StartActivity(intent);
        /// <summary>
        /// The options bundle is ignored here, whereas AndroidX passes it on to the activity start.
        /// </summary>
        public void StartActivity(Intent intent, Bundle options) => StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            RequireActivity().FragmentResults[requestCode] = this;
            ActivityThread.StartActivity(RequireActivity(), intent, requestCode, RequireActivity());
        }
        /// <summary>
        /// No system dialog is shown in this stub. The result is posted with every permission
        /// granted, while AndroidX reports what the user actually chose.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => ActivityThread.Post(() =>
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        /// <summary>
        /// Always false here, while AndroidX answers from the system's record of earlier denials.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;
        /// <summary>
        /// Both postpone calls do nothing in this stub. In AndroidX, a postponed enter transition
        /// holds back the fragment's entry until it is started again.
        /// </summary>
        public void PostponeEnterTransition() { }
        public void StartPostponedEnterTransition() { }
        public void SetEnterSharedElementCallback(Java.Lang.Object callback) { }

        internal void SetHidden(bool hidden)
        {
            if (IsHidden == hidden) return;
            IsHidden = hidden;
            if (View != null) View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            OnHiddenChanged(hidden);
        }

        internal void SetDetached(bool detached) => IsDetached = detached;

        /// <summary>Moves this fragment up or down its lifecycle to <paramref name="target"/>.</summary>
        internal void MoveTo(FragmentState target)
        {
            while (State < target)
            {
                switch (State)
                {
                    case FragmentState.Initializing:
                        OnAttach((Context)Host);
                        OnAttach((Android.App.Activity)Host);
                        Manager.NotifyAttached(this);
                        if (Manager.ParentFragment != null) Manager.ParentFragment.OnAttachFragment(this);
                        else Host?.OnAttachFragment(this);
                        // The saved-state argument is always null here, unlike AndroidX, which
                        // passes the saved bundle when a fragment is recreated.
                        OnCreate(null);
                        State = FragmentState.Created;
                        break;
                    case FragmentState.Created:
                        if (IsDetached) return;
                        try
                        {
                            CreateView();
                        }
                        finally
                        {
                            // A view whose setup failed is still this fragment's: it goes when the fragment goes.
                            State = FragmentState.ViewCreated;
                        }

                        childManager?.Dispatch(FragmentState.ViewCreated);
                        break;
                    case FragmentState.ViewCreated:
                        OnStart();
                        State = FragmentState.Started;
                        this.Lifecycle.Set(LifecycleState.Started);
                        childManager?.Dispatch(FragmentState.Started);
                        break;
                    case FragmentState.Started:
                        OnResume();
                        State = FragmentState.Resumed;
                        this.Lifecycle.Set(LifecycleState.Resumed);
                        childManager?.Dispatch(FragmentState.Resumed);
                        break;
                }
            }

            while (State > target)
            {
                switch (State)
                {
                    case FragmentState.Resumed:
                        childManager?.Dispatch(FragmentState.Started);
                        OnPause();
                        State = FragmentState.Started;
                        this.Lifecycle.Set(LifecycleState.Started);
                        break;
                    case FragmentState.Started:
                        childManager?.Dispatch(FragmentState.ViewCreated);
                        OnStop();
                        State = FragmentState.ViewCreated;
                        this.Lifecycle.Set(LifecycleState.Created);
                        break;
                    case FragmentState.ViewCreated:
                        childManager?.Dispatch(FragmentState.Created);
                        DestroyView();
                        State = FragmentState.Created;
                        break;
                    case FragmentState.Created:
                        childManager?.Dispatch(FragmentState.Initializing);
                        OnDestroy();
                        this.Lifecycle.Set(LifecycleState.Destroyed);
                        OnDetach();
                        State = FragmentState.Initializing;
                        break;
                }
            }
        }

        private protected virtual void CreateView()
        {
            var container = ContainerId == 0 ? null : LayoutContainer ?? Manager.FindContainer(ContainerId)
                ?? throw new ArgumentException("No view found for id 0x" + ContainerId.ToString("x") + " (" + Android.Content.Res.ResourceTable.NameOf(ContainerId) + ") for fragment " + GetType().Name);
            View = OnCreateView(OnGetLayoutInflater(null), container, null);
            if (View != null)
            {
                if (View.Parent == null) container?.AddView(View);
                if (IsHidden) View.Visibility = ViewStates.Gone;
                OnViewCreated(View, null);
            }

            OnActivityCreated(null);
            OnViewStateRestored(null);
        }

        private protected virtual void DestroyView()
        {
            OnDestroyView();
            (View?.Parent as ViewGroup)?.RemoveView(View);
            View = null;
        }
    }

    public partial interface IFragmentOnAttachListener : Android.Runtime.IJavaObject
    {
        void OnAttachFragment(FragmentManager fragmentManager, Fragment fragment);
    }

    public partial interface IBackStackEntry : Android.Runtime.IJavaObject
    {
        int Id { get; }
        string Name { get; }
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        private readonly List<Fragment> added = new List<Fragment>();
        private readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        private readonly List<IOnBackStackChangedListener> listeners = new List<IOnBackStackChangedListener>();
        private FragmentState state;
        private readonly FragmentActivity hostActivity;
        private int nextId = 1;

        internal FragmentManager(FragmentActivity host) { hostActivity = host; }
        internal FragmentManager(Fragment parent) { ParentFragment = parent; state = parent.State; }

        internal FragmentActivity HostActivity => hostActivity ?? ParentFragment?.Host;
        internal Fragment ParentFragment { get; }

        public IList<Fragment> Fragments => added.ToList();
        public int BackStackEntryCount => backStack.Count;
        /// <summary>
        /// Always false here, while AndroidX returns true after the host has saved its state, and
        /// commits then throw.
        /// </summary>
        public bool IsStateSaved => false;
        public bool IsDestroyed => state == FragmentState.Initializing && HostActivity?.IsDestroyed == true;
        public Fragment PrimaryNavigationFragment { get; internal set; }

        public event EventHandler BackStackChanged;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.ContainerId == id) ?? backStack.SelectMany(t => t.AddedFragments).LastOrDefault(f => f.ContainerId == id && f.Added);

        public Fragment FindFragmentByTag(string tag) => tag == null ? null : added.LastOrDefault(f => f.Tag == tag);

        public IBackStackEntry GetBackStackEntryAt(int index) => backStack[index];

        public void AddOnBackStackChangedListener(IOnBackStackChangedListener listener) => listeners.Add(listener);

        private readonly List<IFragmentOnAttachListener> attachListeners = new List<IFragmentOnAttachListener>();

        public void AddFragmentOnAttachListener(IFragmentOnAttachListener listener) => attachListeners.Add(listener);

        public void RemoveFragmentOnAttachListener(IFragmentOnAttachListener listener) => attachListeners.Remove(listener);

        internal void NotifyAttached(Fragment fragment)
        {
            foreach (var l in attachListeners.ToArray()) l.OnAttachFragment(this, fragment);
        }

        public void RemoveOnBackStackChangedListener(IOnBackStackChangedListener listener) => listeners.Remove(listener);

        public bool ExecutePendingTransactions()
        {
            bool any = false;
            while (true)
            {
                FragmentTransaction next;
                lock (pending)
                {
                    if (pending.Count == 0) return any;
                    next = pending[0];
                    pending.RemoveAt(0);
                }

                Run(next);
                any = true;
            }
        }

        public void PopBackStack() => ActivityThread.Post(() => PopBackStackImmediate());
        public void PopBackStack(string name, int flags) => ActivityThread.Post(() => PopBackStackImmediate(name, flags));
        public void PopBackStack(int id, int flags) => ActivityThread.Post(() => PopBackStackImmediate(id, flags));

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (backStack.Count == 0) return false;
            Pop(1);
            return true;
        }

        public bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            if (name == null) return flags == 0 ? PopBackStackImmediate() : PopTo(0);
            int index = backStack.FindLastIndex(t => t.Name == name);
            if (index < 0) return false;
            return PopTo((flags & PopBackStackInclusive) != 0 ? index : index + 1);
        }

        public bool PopBackStackImmediate(int id, int flags)
        {
            ExecutePendingTransactions();
            int index = backStack.FindLastIndex(t => t.Id == id);
            if (index < 0) return false;
            return PopTo((flags & PopBackStackInclusive) != 0 ? index : index + 1);
        }

        private bool PopTo(int keep)
        {
            if (backStack.Count <= keep) return false;
            Pop(backStack.Count - keep);
            return true;
        }

        private void Pop(int count)
        {
            for (int i = 0; i < count; i++)
            {
                var t = backStack[backStack.Count - 1];
                backStack.RemoveAt(backStack.Count - 1);
                t.Reverse();
            }

            NotifyBackStack();
        }

        internal void Enqueue(FragmentTransaction transaction)
        {
            lock (pending) pending.Add(transaction);
            ActivityThread.Post(() => ExecutePendingTransactions());
        }

        internal void RunNow(FragmentTransaction transaction)
        {
            ExecutePendingTransactions();
            Run(transaction);
        }

        private void Run(FragmentTransaction transaction)
        {
            transaction.Apply();
            if (transaction.AddedToBackStack)
            {
                transaction.Id = nextId++;
                backStack.Add(transaction);
                NotifyBackStack();
            }
        }

        private void NotifyBackStack()
        {
            foreach (var l in listeners.ToArray()) l.OnBackStackChanged();
            BackStackChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void AddFragment(Fragment fragment, int containerId, string tag)
        {
            if (fragment.Added && added.Contains(fragment)) return;
            fragment.Manager = this;
            fragment.ContainerId = containerId;
            if (tag != null) fragment.Tag = tag;
            fragment.Added = true;
            fragment.IsRemoving = false;
            added.Add(fragment);
            fragment.MoveTo(state);
        }

        internal void RemoveFragment(Fragment fragment, bool keepInstance)
        {
            if (!added.Remove(fragment)) return;
            fragment.IsRemoving = true;
            fragment.MoveTo(keepInstance ? FragmentState.Created : FragmentState.Initializing);
            fragment.Added = false;
        }

        internal void AddInLayout(Fragment fragment, ViewGroup frame, string tag)
        {
            var existing = added.FirstOrDefault(f => f.LayoutContainer != null && f.ContainerId == frame.Id && f.GetType() == fragment.GetType());
            if (existing != null)
            {
                existing.LayoutContainer = frame;
                existing.MoveTo(state);
                return;
            }

            fragment.LayoutContainer = frame;
            AddFragment(fragment, frame.Id, tag);
        }

        internal IEnumerable<Fragment> InContainer(int containerId) => added.Where(f => f.ContainerId == containerId && containerId != 0).ToList();

        internal ViewGroup FindContainer(int id) => (ParentFragment != null ? ParentFragment.View?.FindViewById(id) : HostActivity?.FindViewById(id)) as ViewGroup;

        /// <summary>Moves every added fragment (and theirs) to <paramref name="target"/>.</summary>
        internal void Dispatch(FragmentState target)
        {
            state = target;
            foreach (var f in added.ToList()) f.MoveTo(target);
        }

        public partial interface IOnBackStackChangedListener : Android.Runtime.IJavaObject
        {
            void OnBackStackChanged();
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object, IBackStackEntry
    {
        private enum Op { Add, Replace, Remove, Show, Hide, Detach, Attach }

        private readonly FragmentManager manager;
        private readonly List<(Op Op, Fragment Fragment, int ContainerId, string Tag)> ops = new List<(Op, Fragment, int, string)>();
        private readonly List<(Fragment Fragment, int ContainerId)> replaced = new List<(Fragment, int)>();
        private bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public int Id { get; internal set; }
        public string Name { get; private set; }
        internal bool AddedToBackStack { get; private set; }
        internal IEnumerable<Fragment> AddedFragments => ops.Where(o => o.Op == Op.Add || o.Op == Op.Replace).Select(o => o.Fragment);
        public bool IsEmpty => ops.Count == 0;

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add((Op.Add, fragment, containerViewId, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ops.Add((Op.Replace, fragment, containerViewId, tag)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add((Op.Remove, fragment, 0, null)); return this; }
        public FragmentTransaction Show(Fragment fragment) { ops.Add((Op.Show, fragment, 0, null)); return this; }
        public FragmentTransaction Hide(Fragment fragment) { ops.Add((Op.Hide, fragment, 0, null)); return this; }
        public FragmentTransaction Detach(Fragment fragment) { ops.Add((Op.Detach, fragment, 0, null)); return this; }
        public FragmentTransaction Attach(Fragment fragment) { ops.Add((Op.Attach, fragment, 0, null)); return this; }
        public FragmentTransaction AddToBackStack(string name) { AddedToBackStack = true; Name = name; return this; }
        /// <summary>
        /// Does nothing in this stub. In AndroidX, a later AddToBackStack on the transaction then
        /// throws.
        /// </summary>
        public FragmentTransaction DisallowAddToBackStack() => this;
        /// <summary>
        /// Animations, transitions, reordering and shared elements are accepted and ignored here.
        /// AndroidX applies them when the transaction runs.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;
        public FragmentTransaction AddSharedElement(View sharedElement, string name) => this;
        public FragmentTransaction SetPrimaryNavigationFragment(Fragment fragment) { manager.PrimaryNavigationFragment = fragment; return this; }
        /// <summary>
        /// Ignored here, so the fragment still follows the host state. AndroidX caps the fragment's
        /// lifecycle at the given state.
        /// </summary>
        public FragmentTransaction SetMaxLifecycle(Fragment fragment, LifecycleState state) => this;
        public FragmentTransaction RunOnCommit(Java.Lang.IRunnable runnable) { onCommit.Add(runnable.Run); return this; }
        public FragmentTransaction RunOnCommit(Action action) { onCommit.Add(action); return this; }

        private readonly List<Action> onCommit = new List<Action>();

        /// <summary>
        /// Returns 0 for any back-stacked commit here. AndroidX returns that entry's own
        /// identifier, which differs between entries.
        /// </summary>
        public int Commit() { Check(); manager.Enqueue(this); return AddedToBackStack ? 0 : -1; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() { Check(); manager.RunNow(this); }
        public void CommitNowAllowingStateLoss() => CommitNow();

        private void Check()
        {
            if (committed) throw new InvalidOperationException("commit already called");
            committed = true;
        }

        internal void Apply()
        {
            foreach (var (op, fragment, containerId, tag) in ops)
            {
                switch (op)
                {
                    case Op.Add:
                        manager.AddFragment(fragment, containerId, tag);
                        break;
                    case Op.Replace:
                        foreach (var old in manager.InContainer(containerId).Where(f => f != fragment))
                        {
                            replaced.Add((old, containerId));
                            manager.RemoveFragment(old, AddedToBackStack);
                        }

                        manager.AddFragment(fragment, containerId, tag);
                        break;
                    case Op.Remove:
                        manager.RemoveFragment(fragment, AddedToBackStack);
                        break;
                    case Op.Show:
                        fragment.SetHidden(false);
                        break;
                    case Op.Hide:
                        fragment.SetHidden(true);
                        break;
                    case Op.Detach:
                        fragment.SetDetached(true);
                        fragment.MoveTo(FragmentState.Created);
                        break;
                    case Op.Attach:
                        fragment.SetDetached(false);
                        manager.Dispatch(manager.HostState);
                        break;
                }
            }

            foreach (var a in onCommit) a();
        }

        internal void Reverse()
        {
            foreach (var (op, fragment, containerId, tag) in Enumerable.Reverse(ops))
            {
                switch (op)
                {
                    case Op.Add:
                        manager.RemoveFragment(fragment, false);
                        break;
                    case Op.Replace:
                        manager.RemoveFragment(fragment, false);
                        foreach (var (old, id) in replaced) manager.AddFragment(old, id, null);
                        break;
                    case Op.Remove:
                        manager.AddFragment(fragment, fragment.ContainerId, null);
                        break;
                    case Op.Show:
                        fragment.SetHidden(true);
                        break;
                    case Op.Hide:
                        fragment.SetHidden(false);
                        break;
                    case Op.Detach:
                        fragment.SetDetached(false);
                        manager.Dispatch(manager.HostState);
                        break;
                    case Op.Attach:
                        fragment.SetDetached(true);
                        fragment.MoveTo(FragmentState.Created);
                        break;
                }
            }
        }
    }

    public partial class FragmentManager
    {
        internal FragmentState HostState => state;
    }

    public partial class FragmentActivity
    {
        private FragmentManager supportFragmentManager;

        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this);

        public AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle ??= new AndroidX.Lifecycle.Lifecycle();
        private AndroidX.Lifecycle.Lifecycle lifecycle;

        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.Lifecycle.Set(LifecycleState.Created);
            SupportFragmentManager.Dispatch(FragmentState.ViewCreated);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            this.Lifecycle.Set(LifecycleState.Started);
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.Dispatch(FragmentState.Started);
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            this.Lifecycle.Set(LifecycleState.Resumed);
            SupportFragmentManager.Dispatch(FragmentState.Resumed);
        }

        protected internal override void OnPause()
        {
            SupportFragmentManager.Dispatch(FragmentState.Started);
            this.Lifecycle.Set(LifecycleState.Started);
            base.OnPause();
        }

        protected internal override void OnStop()
        {
            SupportFragmentManager.Dispatch(FragmentState.ViewCreated);
            this.Lifecycle.Set(LifecycleState.Created);
            base.OnStop();
        }

        protected internal override void OnDestroy()
        {
            SupportFragmentManager.Dispatch(FragmentState.Initializing);
            this.Lifecycle.Set(LifecycleState.Destroyed);
            base.OnDestroy();
        }

        internal readonly Dictionary<int, Fragment> FragmentResults = new Dictionary<int, Fragment>();

        protected internal override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (FragmentResults.Remove(requestCode, out var fragment)) fragment.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.PopBackStackImmediate()) return;
            base.OnBackPressed();
        }
    }

    public partial class FragmentContainerView : Android.Widget.FrameLayout
    {
        public FragmentContainerView(Context context) : base(context) { }
        public FragmentContainerView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public Fragment GetFragment() => (Context as FragmentActivity)?.SupportFragmentManager.FindFragmentById(Id);
    }

    public partial class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        private bool dismissed;

        public DialogFragment() { }
        protected DialogFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Dialog Dialog { get; private set; }
        public bool ShowsDialog { get; set; } = true;
        public bool Cancelable { get; set; } = true;
        public int Theme { get; private set; }

        /// <summary>
        /// Only the theme is kept in this stub. AndroidX also applies the style, for example
        /// removing the title for no-title dialogs.
        /// </summary>
        public void SetStyle(int style, int theme) => Theme = theme;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);

        public Dialog RequireDialog() => Dialog ?? throw new InvalidOperationException("DialogFragment " + GetType().Name + " does not have a Dialog.");

        public virtual void Show(FragmentManager manager, string tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false;
            return transaction.Add(this, tag).Commit();
        }

        public void ShowNow(FragmentManager manager, string tag)
        {
            dismissed = false;
            manager.BeginTransaction().Add(this, tag).CommitNow();
        }

        public virtual void Dismiss() => DismissInternal();

        public virtual void DismissAllowingStateLoss() => DismissInternal();

        public void DismissNow() { dismissed = true; Dialog?.Dismiss(); if (IsAdded) ParentFragmentManager.BeginTransaction().Remove(this).CommitNow(); }

        private void DismissInternal()
        {
            if (dismissed) return;
            dismissed = true;
            Dialog?.Dismiss();
            if (Manager != null && Added) ParentFragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!dismissed) DismissInternal();
        }

        public virtual void OnCancel(IDialogInterface dialog) { }

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.Show();
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        private protected override void CreateView()
        {
            if (!ShowsDialog)
            {
                base.CreateView();
                return;
            }

            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            Dialog.SetOnDismissListener(this);
            Dialog.SetOnCancelListener(this);
            base.CreateView();
            if (View != null && View.Parent == null) Dialog.SetContentView(View);
        }

        private protected override void DestroyView()
        {
            base.DestroyView();
            if (Dialog != null)
            {
                dismissed = true;
                Dialog.Dismiss();
                Dialog = null;
            }
        }
    }
}

namespace AndroidX.Lifecycle
{
    public partial interface ILifecycleOwner : Android.Runtime.IJavaObject
    {
        Lifecycle Lifecycle { get; }
    }

    public partial interface ILifecycleObserver : Android.Runtime.IJavaObject
    {
    }

    public partial interface IDefaultLifecycleObserver : ILifecycleObserver
    {
        void OnCreate(ILifecycleOwner owner) { }
        void OnStart(ILifecycleOwner owner) { }
        void OnResume(ILifecycleOwner owner) { }
        void OnPause(ILifecycleOwner owner) { }
        void OnStop(ILifecycleOwner owner) { }
        void OnDestroy(ILifecycleOwner owner) { }
    }

    public partial class Lifecycle : Java.Lang.Object
    {
        private readonly List<ILifecycleObserver> observers = new List<ILifecycleObserver>();

        public State CurrentState { get; private set; } = State.Initialized;

        public void AddObserver(ILifecycleObserver observer)
        {
            observers.Add(observer);
            if (CurrentState >= State.Created) Notify(observer, typeof(Event.OnCreateAttribute), o => o.OnCreate(null));
            if (CurrentState >= State.Started) Notify(observer, typeof(Event.OnStartAttribute), o => o.OnStart(null));
            if (CurrentState >= State.Resumed) Notify(observer, typeof(Event.OnResumeAttribute), o => o.OnResume(null));
        }

        public void RemoveObserver(ILifecycleObserver observer) => observers.Remove(observer);

        internal void Set(State state)
        {
            var old = CurrentState;
            CurrentState = state;
            foreach (var o in observers.ToArray())
            {
                if (old < State.Created && state >= State.Created) Notify(o, typeof(Event.OnCreateAttribute), d => d.OnCreate(null));
                if (old < State.Started && state >= State.Started) Notify(o, typeof(Event.OnStartAttribute), d => d.OnStart(null));
                if (old < State.Resumed && state >= State.Resumed) Notify(o, typeof(Event.OnResumeAttribute), d => d.OnResume(null));
                if (old >= State.Resumed && state < State.Resumed) Notify(o, typeof(Event.OnPauseAttribute), d => d.OnPause(null));
                if (old >= State.Started && state < State.Started) Notify(o, typeof(Event.OnStopAttribute), d => d.OnStop(null));
                if (old >= State.Created && state == State.Destroyed) Notify(o, typeof(Event.OnDestroyAttribute), d => d.OnDestroy(null));
            }
        }

        /// <summary>Calls the observer's methods marked with the event's attribute (or its default observer method).</summary>
        private static void Notify(ILifecycleObserver observer, Type attribute, Action<IDefaultLifecycleObserver> call)
        {
            if (observer is IDefaultLifecycleObserver d) call(d);
            foreach (var m in observer.GetType().GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
            {
                if (m.GetParameters().Length == 0 && m.IsDefined(attribute, true)) m.Invoke(observer, null);
            }
        }

        public enum State
        {
            Destroyed = 0,
            Initialized = 1,
            Created = 2,
            Started = 3,
            Resumed = 4,
        }

        public sealed partial class Event : Java.Lang.Object
        {
            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnCreateAttribute : Attribute { }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStartAttribute : Attribute { }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnResumeAttribute : Attribute { }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnPauseAttribute : Attribute { }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStopAttribute : Attribute { }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnDestroyAttribute : Attribute { }
        }
    }

    /// <summary>The whole app's lifecycle: started while any activity is started.</summary>
    public partial class ProcessLifecycleOwner : Java.Lang.Object, ILifecycleOwner
    {
        private static readonly ProcessLifecycleOwner Instance = new ProcessLifecycleOwner();
        private int started;

        public static ILifecycleOwner Get() => Instance;

        public Lifecycle Lifecycle { get; } = new Lifecycle();

        internal static void ActivityStarted()
        {
            // The first started activity moves the process lifecycle straight to resumed here.
            // AndroidX tracks started and resumed activities separately and delays pause and stop
            // after the last one.
            if (Instance.started++ == 0) Instance.Lifecycle.Set(Lifecycle.State.Resumed);
        }

        internal static void ActivityStopped()
        {
            if (--Instance.started == 0) Instance.Lifecycle.Set(Lifecycle.State.Created);
        }
    }
}
