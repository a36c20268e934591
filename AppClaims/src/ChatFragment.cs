/*
 * Hosts a chat screen in a fragment. It inflates a layout with a toolbar, title and subtitle texts
 * and an end-chat overlay, attaches the toolbar to the hosting activity, and starts the chat
 * through the view model with a callback that fades the overlay out. ShowChildFragment places
 * child fragments into a frame, and an attach listener on the child manager (and on the child
 * manager of any ConversationFragment) turns on the options menu or hides the toolbar once
 * feedback appears. The back key, the toolbar navigation button and the close menu item all go
 * through NavigateBack, which either pops the activity back stack itself or hands PopBackStack to
 * a view-model command. Window insets reach ApplyInsets through a weakly held listener, and
 * ReleaseAndroidReferences undoes the registrations and drops the cached views.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Bravavel.Mobile.GarvaRel.Droid;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.LivePerson.Infra.Messaging.Fragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public class ChatFragment : BaseFragment<ChatViewModel>, IBackPressHandler, IFragmentOnAttachListener
    {
        public const string TAG = "chat";

        /// <summary>
        /// Held weakly so the fragment does not keep the conversation's child manager alive; it is
        /// read only during release, to remove the attach listener added in OnAttachFragment.
        /// </summary>
        private WeakReference<FragmentManager> conversationFragmentManager;

        /// <summary>
        /// Created once and reused when the view is recreated, as long as it is not null; cleared
        /// in ReleaseAndroidReferences.
        /// </summary>
        private IOnApplyWindowInsetsListener insetsListener;

        /// <summary>
        /// The last insets applied, compared in ApplyInsets so that repeated identical insets do
        /// not set the padding again.
        /// </summary>
        private WindowInsetsCompat lastInsets;

        private Toolbar toolbar;

        private View endChatLayout;

        private TextView titleView;

        private TextView subtitleView;

        /// <summary>
        /// Set once a FeedbackFragment attaches; back navigation then pops directly instead of
        /// going through the view model's go-back command.
        /// </summary>
        private bool isFeedbackShown;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.chat, container, false);

            // The null-conditional lookups leave these four fields null when inflation returns no
            // view.
            toolbar = view?.FindViewById<Toolbar>(Resource.Id.chat_toolbar);

            titleView = view?.FindViewById<TextView>(Resource.Id.chat_toolbar_title);
            subtitleView = view?.FindViewById<TextView>(Resource.Id.chat_toolbar_subtitle);
            endChatLayout = view?.FindViewById<View>(Resource.Id.layout_end_chat);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            if (view != null)
            {
                if (insetsListener == null)
                {
                    insetsListener = new WindowInsetsListener(this);
                }

                ViewCompat.SetOnApplyWindowInsetsListener(view, insetsListener);

                // LayoutStable with LayoutFullscreen lets content draw under the system bars, so
                // the space they need comes from the padding set in ApplyInsets.
                View.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The toolbar becomes the support action bar, with its icon, description and title,
            // only when the host is MainActivity.
            if (Activity is MainActivity activity)
            {
                activity.SetSupportActionBar(toolbar);

                toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back);
                toolbar.SetNavigationContentDescription(Resource.String.a11y_back);

                toolbar.Title = ViewModel.Title;
            }

            // Registered before any child is shown, so children placed by ShowChildFragment reach
            // OnAttachFragment.
            ChildFragmentManager.AddFragmentOnAttachListener(this);

            // The view model receives FadeOutEndChatLayout as a delegate taking a
            // CancellationToken and decides when it runs.
            ViewModel.StartChatCommand.Execute(FadeOutEndChatLayout);

            // Clears any notification posted under the fixed id 8738 when the chat opens; returns
            // early if no manager is obtained.
            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Activity);
            if (notificationManager == null)
            {
                return;
            }
            notificationManager.Cancel(8738);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Subscribing in OnResume and unsubscribing in OnPause keeps one handler while the
            // fragment is visible, so repeated resumes do not stack NavigateBack calls.
            toolbar.NavigationClick += OnNavigationClick;
        }

        public override void OnPause()
        {
            toolbar.NavigationClick -= OnNavigationClick;
            // Hidden while the fragment still has its view and window token.
            HideKeyboard();
            base.OnPause();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Called only after HasOptionsMenu is set to true, which OnAttachFragment does when a
            // ConversationFragment attaches.
            inflater.Inflate(Resource.Menu.menu_item_close, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_close)
            {
                // Passing true routes the close item to the view model's end-chat command instead
                // of go-back.
                NavigateBack(true);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void OnAttachFragment(FragmentManager fragmentManager, AndroidX.Fragment.App.Fragment fragment)
        {
            if (fragment is ConversationFragment)
            {
                conversationFragmentManager = new WeakReference<FragmentManager>(fragment.ChildFragmentManager);

                // Listening on the conversation's own child manager means fragments attached
                // beneath it also reach this method.
                fragment.ChildFragmentManager.AddFragmentOnAttachListener(this);

                HasOptionsMenu = true;

                return;
            }

            if (fragment is FeedbackFragment)
            {
                toolbar.Visibility = ViewStates.Gone;

                isFeedbackShown = true;
            }
        }

        public void ShowChildFragment(AndroidX.Fragment.App.Fragment fragment)
        {
            // Replace swaps out whatever the frame holds, with no back stack entry, so back
            // presses go through BackPressed. The commit runs synchronously and does not throw if
            // state was already saved.
            ChildFragmentManager.BeginTransaction()
                .Replace(Resource.Id.chat_fragment_frame, fragment)
                .DisallowAddToBackStack()
                .CommitNowAllowingStateLoss();
        }

        public void BackPressed()
        {
            NavigateBack();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Keeps the activity title equal to ViewModel.Title.
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => ViewModel.Title, () => Activity.Title, ListStyle.First, null, null));

            // Both texts follow LoadingStatus, turned into strings by GetStatusTitle and
            // GetStatusSubtitle.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<ContactMethod2, string>(this, () => ViewModel.LoadingStatus, () => titleView.Text, ListStyle.First, ContactMethod2.First, ContactMethod2.First).ConvertSourceToTarget(GetStatusTitle));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<ContactMethod2, string>(this, () => ViewModel.LoadingStatus, () => subtitleView.Text, ListStyle.First, ContactMethod2.First, ContactMethod2.First).ConvertSourceToTarget(GetStatusSubtitle));
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // The listener is detached from the root view before it is disposed, so the view keeps
            // no reference to a disposed object.
            ViewCompat.SetOnApplyWindowInsetsListener(View, null);
            insetsListener?.Dispose();
            insetsListener = null;

            lastInsets?.Dispose();
            lastInsets = null;

            toolbar?.Dispose();
            toolbar = null;

            titleView?.Dispose();
            titleView = null;
            subtitleView?.Dispose();
            subtitleView = null;

            endChatLayout?.Dispose();
            endChatLayout = null;

            if (conversationFragmentManager != null)
            {
                // The weak target may already have been collected, and then there is nothing to
                // unregister.
                if (conversationFragmentManager.TryGetTarget(out FragmentManager fragmentManager))
                {
                    fragmentManager.RemoveFragmentOnAttachListener(this);
                }
            }

            ChildFragmentManager.RemoveFragmentOnAttachListener(this);
        }

        private Task FadeOutEndChatLayout(CancellationToken cancellationToken)
        {
            // The task's result tells whether the fade ran: false when there is no overlay view,
            // true when the 400 ms fade to alpha 0 ends, and cancelled if the token was cancelled
            // by then.
            var completionSource = new TaskCompletionSource<bool>();

            // An already-cancelled token throws synchronously, before any Task is returned.
            cancellationToken.ThrowIfCancellationRequested();

            if (endChatLayout == null)
            {
                completionSource.TrySetResult(false);
            }
            else
            {
                var animator = endChatLayout.Animate()?.SetDuration(400)?.Alpha(0);
                animator = animator?.WithEndAction(new Java.Lang.Runnable(() =>
                {
                    // A cancellation requested during the animation is reported as a cancelled
                    // task even though the fade has finished.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        completionSource.TrySetCanceled(cancellationToken);
                    }
                    else
                    {
                        completionSource.TrySetResult(true);
                    }
                }));

                animator?.Start();
            }

            return completionSource.Task;
        }

        private void OnNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            NavigateBack();
        }

        private void NavigateBack(bool isCloseEvent = false)
        {
            // Three paths: close runs EndChatCommand with PopBackStack, a shown feedback screen
            // pops directly, and otherwise GoBackCommand receives PopBackStack.
            if (isCloseEvent)
            {
                ViewModel.EndChatCommand.Execute(PopBackStack);
            }
            else
            {
                if (isFeedbackShown)
                {
                    PopBackStack();
                }
                else
                {
                    ViewModel.GoBackCommand.Execute(PopBackStack);
                }
            }
        }

        private void PopBackStack()
        {
            // The activity may be gone by the time a command calls back; in that case nothing
            // happens.
            FragmentActivity activity = Activity;
            if (activity == null)
            {
                return;
            }

            FragmentManager fragmentManager = activity.SupportFragmentManager;
            if (fragmentManager == null)
            {
                return;
            }

            // Uses the activity's manager rather than ChildFragmentManager, so the activity-level
            // entry is popped, synchronously.
            fragmentManager.PopBackStackImmediate();
        }

        private void HideKeyboard()
        {
            if (Context.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager)
            {
                inputMethodManager.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
            }
        }

        private void ApplyInsets(WindowInsetsCompat insets)
        {
            if (!ObjectsCompat.Equals(lastInsets, insets))
            {
                lastInsets = insets;

                // Example: keyboard open with an IME bottom of 800 and a navigation bar bottom of
                // 48 gives 800; keyboard closed gives an IME inset of 0, so 48.
                int bottomMargin = lastInsets.GetInsets(WindowInsetsCompat.Type.Ime()).Bottom;
                int systemInsetBottom = lastInsets.GetInsets(WindowInsetsCompat.Type.SystemBars()).Bottom;
                int finalBottomMargin = Math.Max(bottomMargin, systemInsetBottom);

                var systemInsetTop = lastInsets.GetInsets(WindowInsetsCompat.Type.SystemBars()).Top;

                // Left and right insets are ignored; only top and bottom padding change.
                View.SetPadding(0, systemInsetTop, 0, finalBottomMargin);
            }
        }

        private string GetStatusTitle(ContactMethod2 status)
        {
            switch (status)
            {
                // Second blanks the text, Third picks its own string, and any other value falls
                // back to the default string; GetStatusSubtitle follows the same rule.
                case ContactMethod2.Second:
                    return string.Empty;
                case ContactMethod2.Third:
                    return GetString(Resource.String.chat_status_title_third);
                default:
                    return GetString(Resource.String.chat_status_title_default);
            }
        }

        private string GetStatusSubtitle(ContactMethod2 status)
        {
            switch (status)
            {
                case ContactMethod2.Second:
                    return string.Empty;
                case ContactMethod2.Third:
                    return GetString(Resource.String.chat_status_subtitle_third);
                default:
                    return GetString(Resource.String.chat_status_subtitle_default);
            }
        }

        /// <summary>
        /// The fragment is referenced weakly so the view-held listener does not keep a released
        /// fragment alive; once it is collected, insets pass through unchanged.
        /// </summary>
        private sealed class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<ChatFragment> fragmentReference;

            public WindowInsetsListener(ChatFragment fragment) => fragmentReference = new WeakReference<ChatFragment>(fragment);

            public WindowInsetsCompat OnApplyWindowInsets(View view, WindowInsetsCompat insets)
            {
                if (fragmentReference.TryGetTarget(out ChatFragment fragment))
                {
                    fragment.ApplyInsets(insets);
                }

                // The insets are returned unconsumed, so child views still receive them.
                return insets;
            }
        }
    }
}
