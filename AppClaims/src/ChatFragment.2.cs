/*
 * Hosts a chat conversation screen: it inflates the conversation layout, installs its toolbar as
 * the activity's action bar, and watches child fragment attachments to learn when the conversation
 * or feedback fragment appears. A view model drives the start, back and end commands, and the
 * fragment hands them callbacks: a fade-out of the loading view and an immediate back-stack pop.
 * Window insets arrive through a weakly referenced listener that pads the root view so content
 * clears the system bars and keyboard. View, listener and inset references are released in
 * ReleaseAndroidReferences.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.View;
using AndroidX.Core.Util;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Xamarin.LivePerson.Infra.Messaging.Fragment;
using AndroidX.Core.Graphics;
using AndroidX.Core.Widget;
using Xamarin.LivePerson.Infra;
using AndroidX.Core.Content.Resources;
using AndroidX.Core.Text;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.Browser.CustomTabs;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
	public class ChatFragment : ViewModelFragment2<ChatViewModel>, IBackPressHandler, IFragmentOnAttachListener
	{
		/// <summary>
		/// Lazy so the container is resolved on first use in StartChatAsync, not during
		/// construction.
		/// </summary>
		private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
		/// <summary>
		/// Held weakly so the attach listener registered on the conversation's child manager can be
		/// removed later without keeping that manager alive.
		/// </summary>
		private WeakReference<FragmentManager> conversationChildFragmentManager;
		private IOnApplyWindowInsetsListener windowInsetsListener;
		/// <summary>
		/// Last insets applied, compared on each callback to skip repeated padding work.
		/// </summary>
		private WindowInsetsCompat lastWindowInsets;
		private Toolbar toolbar;
		private View loadingView;
		private TextView agentNameTextView;
		private TextView loadingTextView;

		/// <summary>
		/// Set when FeedbackFragment attaches; back navigation then pops directly instead of going
		/// through GoBackCommand.
		/// </summary>
		private bool isFeedbackShown;

		public ChatFragment()
		{
			mainThreadDispatcher = new Lazy<IMainThreadDispatcher>(() => ContainerSetup.Container.Resolve<IMainThreadDispatcher>());
		}

		/// <inheritdoc />
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// attachToRoot is false because the fragment manager adds the returned view itself.
			View fragrootView = inflater.Inflate(Resource.Layout.messaging_conversation, container, attachToRoot: false);
			toolbar = fragrootView?.FindViewById<Toolbar>(Resource.Id.messaging_toolbar);
			agentNameTextView = fragrootView?.FindViewById<TextView>(Resource.Id.toolbar_agent_name);
			loadingTextView = fragrootView?.FindViewById<TextView>(Resource.Id.toolbar_loading_text);
			loadingView = fragrootView?.FindViewById<View>(Resource.Id.toolbar_loading);

			return fragrootView;
		}

		/// <inheritdoc />
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			if (view != null)
			{
				windowInsetsListener ??= new WindowInsetsListener(this);
				ViewCompat.SetOnApplyWindowInsetsListener(view, windowInsetsListener);
				// Lets content draw under the status bar; OnApplyWindowInsets adds padding to
				// compensate.
				View.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LayoutStable | (StatusBarVisibility)SystemUiFlags.LayoutFullscreen;
			}
		}

		/// <inheritdoc/>
		public override void OnActivityCreated(global::Android.OS.Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			// The toolbar becomes the action bar only under HostActivity; otherwise it gets no
			// navigation icon or title here.
			if (Activity is HostActivity activity)
			{
				activity.SetSupportActionBar(toolbar);

				toolbar.SetNavigationIcon(Resource.Drawable.ic_chevron);
				toolbar.SetNavigationContentDescription(Resource.String.messaging_menu_back_UIA);
				toolbar.Title = ViewModel.Title;
			}

			// Registered before the chat starts so the ConversationFragment attachment is
			// observed.
			ChildFragmentManager.AddFragmentOnAttachListener(this);

			ViewModel.StartChatCommand.Execute(StartChatAsync);

			var notificationManagerCompat = NotificationManagerCompat.From(Activity);

			if (notificationManagerCompat == null)
			{
				return;
			}

			// Clears the push notification once the chat screen is open.
			notificationManagerCompat.Cancel(PushMessagingService.NotificationId);
		}

		/// <inheritdoc/>
		public override void OnResume()
		{
			base.OnResume();
			// Subscribed here and removed in OnPause so the handler is never attached twice.
			toolbar.NavigationClick += OnNavigationClick;
		}

		/// <inheritdoc/>
		public override void OnPause()
		{
			toolbar.NavigationClick -= OnNavigationClick;
			HideKeyboard();
			base.OnPause();
		}

		/// <inheritdoc />
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.messaging_limited_edition_conversation, menu);
		}

		/// <inheritdoc />
		public override bool OnOptionsItemSelected(IMenuItem menuItem)
		{
			if (menuItem.ItemId == Resource.Id.action_menu_closed)
			{
				CloseConversation(showEndConversationModal: true);

				return true;
			}

			return base.OnOptionsItemSelected(menuItem);
		}

		/// <inheritdoc />
		public void OnAttachFragment(FragmentManager fragmentManager, Fragment fragment)
		{
            // Listening on the conversation's own child manager lets a nested FeedbackFragment
            // reach this method too; the options menu, with its close action, is enabled only once
            // the conversation exists.
            if (fragment is ConversationFragment)
            {
				conversationChildFragmentManager = new WeakReference<FragmentManager>(fragment.ChildFragmentManager);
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

		public void ShowFragment(Fragment fragment)
		{
			// Replaces the container content synchronously, with no back-stack entry, and still
			// commits after state has been saved.
			ChildFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, fragment, null).DisallowAddToBackStack().CommitNowAllowingStateLoss();
		}

		/// <inheritdoc />
		public void BackPressed()
		{
			CloseConversation();
		}

		/// <inheritdoc />
		protected override void AttachBindings()
		{
			base.AttachBindings();

			// One-way: view model title changes flow to the activity title.
			this.AddBinding(
				BindingFactory2.CreateBinding<string, string>(this, () => ViewModel.Title, () => Activity.Title, BindingMode.OneWay, null, null));

			// Connected clears the text, Failed2 shows the connected-to-agent string, and any
			// other status, including the Starting default, shows the finding-agent string.
			this.AddBinding(
				BindingFactory.CreateBinding<ChatLoadingStatus, string>(this, () => ViewModel.LoadingStatus, () => agentNameTextView.Text, BindingMode.OneWay, ChatLoadingStatus.Starting, ChatLoadingStatus.Starting)
				.WithConverter(loadingStatus => loadingStatus switch
				{
					ChatLoadingStatus.Connected => string.Empty,
					ChatLoadingStatus.Failed2 => GetString(Resource.String.messaging_loading_model_connected_to_agent_text),
					_ => GetString(Resource.String.messaging_loading_model_finding_you_agent_text),
				}));

			// Same mapping as the toolbar text, using the screen-reader variants of the strings.
			this.AddBinding(
				BindingFactory.CreateBinding<ChatLoadingStatus, string>(this, () => ViewModel.LoadingStatus, () => loadingTextView.Text, BindingMode.OneWay, ChatLoadingStatus.Starting, ChatLoadingStatus.Starting)
				.WithConverter(loadingStatus => loadingStatus switch
				{
					ChatLoadingStatus.Connected => string.Empty,
					ChatLoadingStatus.Failed2 => GetString(Resource.String.messaging_loading_model_connected_to_agent_screenreader_text),
					_ => GetString(Resource.String.messaging_loading_model_finding_you_agent_screenreader_text),
				}));
		}

		/// <inheritdoc/>
		protected override void ReleaseAndroidReferences()
		{
			base.ReleaseAndroidReferences();

			// The listener is detached from the view before it is disposed.
			ViewCompat.SetOnApplyWindowInsetsListener(View, null);
			windowInsetsListener?.Dispose();
			windowInsetsListener = null;

			lastWindowInsets?.Dispose();
			lastWindowInsets = null;

			toolbar?.Dispose();
			toolbar = null;

			agentNameTextView?.Dispose();
			agentNameTextView = null;

			loadingTextView?.Dispose();
			loadingTextView = null;

			loadingView?.Dispose();
			loadingView = null;

            if (conversationChildFragmentManager != null)
            {
				// The manager may already be collected; the listener is removed only if it still
				// exists.
				if (conversationChildFragmentManager.TryGetTarget(out var fm))
				{
					fm.RemoveFragmentOnAttachListener(this);
				}
			}

			ChildFragmentManager.RemoveFragmentOnAttachListener(this);
		}

		/// <summary>
		/// Returns a task that completes true when the loading view finishes a 400 ms fade to
		/// transparent, false at once if the view was already released, or canceled if the token is
		/// canceled by the time the fade ends.
		/// </summary>
		private Task StartChatAsync(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			var taskCompletionSource = new TaskCompletionSource<bool>();

			if (loadingView == null)
			{
				taskCompletionSource.TrySetResult(false);
				return taskCompletionSource.Task;
			}

			// The animation is posted to the main thread because views may only be touched there.
			mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
			{
				loadingView.Animate()
				?.SetDuration(400)
				?.Alpha(0)
				?.WithEndAction(new Java.Lang.Runnable(() =>
				{
					if (cancellationToken.IsCancellationRequested)
					{
						taskCompletionSource.TrySetCanceled(cancellationToken);
					}
					else
					{
						taskCompletionSource.TrySetResult(true);
					}
				}))
				?.Start();
			});

			return taskCompletionSource.Task;
		}

		private void OnNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
		{
			CloseConversation();
		}

		/// <summary>
		/// Without the modal: once feedback is shown the back stack is popped directly; otherwise
		/// GoBackCommand receives the pop as its callback. With the modal, EndChatCommand receives
		/// it.
		/// </summary>
		private void CloseConversation(bool showEndConversationModal = false)
		{
			if (!showEndConversationModal)
			{
                if (isFeedbackShown)
                {
					EndSessionAsync();
				}
                else
                {
					ViewModel.GoBackCommand.Execute(EndSessionAsync);
				}
			}
			else
			{
				ViewModel.EndChatCommand.Execute(EndSessionAsync);
			}
		}

		/// <summary>
		/// Runs synchronously: pops the activity's support fragment back stack at once, and returns
		/// silently if the activity or its manager is gone.
		/// </summary>
		private void EndSessionAsync()
		{
			// Despite the variable name, this holds the hosting activity.
			var parentFragmentManager = Activity;

			if (parentFragmentManager == null)
			{
				return;
			}

			var childFragmentManager = parentFragmentManager.SupportFragmentManager;

			if (childFragmentManager == null)
			{
				return;
			}

			childFragmentManager.PopBackStackImmediate();
		}

		private void HideKeyboard()
		{
			var inputMethodManager = Context.GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>();

            if (inputMethodManager == null)
            {
				return;
			}

			// Uses the fragment view's window token, so the view must still exist when this runs
			// from OnPause.
			inputMethodManager.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
		}

		/// <summary>
		/// Bottom padding is the larger of keyboard and system bar insets: with the keyboard open,
		/// IME 800 and bars 48 give 800; with it closed, IME 0 gives 48. Top padding is the system
		/// bar top inset.
		/// </summary>
		private void OnApplyWindowInsets(WindowInsetsCompat windowInsets)
		{
			if (ObjectsCompat.Equals(lastWindowInsets, windowInsets))
			{
				return;
			}

			lastWindowInsets = windowInsets;

			int imeBottom = lastWindowInsets.GetInsets(WindowInsetsCompat.Type.Ime()).Bottom;
			int systemsBarBottom = lastWindowInsets.GetInsets(WindowInsetsCompat.Type.SystemBars()).Bottom;

			int bottomPadding = Math.Max(imeBottom, systemsBarBottom);

			int topPadding = lastWindowInsets.GetInsets(WindowInsetsCompat.Type.SystemBars()).Top;

			View.SetPadding(0, topPadding, 0, bottomPadding);
		}

		/// <summary>
		/// A Java-side listener that holds the fragment only weakly, so registering it on the view
		/// does not keep the fragment alive.
		/// </summary>
		private sealed class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
		{
			private readonly WeakReference<ChatFragment> fragmentReference;

			public WindowInsetsListener(ChatFragment conversationContent)
			{
				fragmentReference = new WeakReference<ChatFragment>(conversationContent);
			}

			public WindowInsetsCompat OnApplyWindowInsets(View view, WindowInsetsCompat windowInsets)
			{
                if (fragmentReference.TryGetTarget(out var conversationContent))
                {
					conversationContent.OnApplyWindowInsets(windowInsets);
				}

				// Returns the insets unchanged after the fragment has applied its padding.
				return windowInsets;
            }
        }
	}
}
