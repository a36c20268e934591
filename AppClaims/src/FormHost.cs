/*
 * Hosts a multi-page form in a view pager inside a fragment, with continue and back buttons and a
 * toolbar. Subclasses supply the page count and build each page fragment through Build, which the
 * pager adapter calls back into because this host is its IFragmentFactory. A continue click is
 * checked by the view model's per-page validation, then NavigatePage runs the before-change hook,
 * moves the pager or calls OnFinishForm on the last page, and refreshes the buttons. Click
 * handlers are attached in OnResume and removed in OnPause, and all view references are disposed
 * and cleared when Android references are released.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System;using Android.OS;using Android.Runtime;using Android.Text;using Android.Views;using Android.Views.InputMethods;using Android.Widget;using Newtonsoft.Json;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager.Widget;
using AndroidX.AppCompat.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
	public abstract class FormHost<TViewModel>
		: BaseFragment<TViewModel>, IFragmentFactory, View.IOnClickListener
		where TViewModel : ValidatableModel<TViewModel>
	{
		private const string PageIndexKey = "formhost.index";

		private FormPagerAdapter2 adapter;
		private FormPager pager;

		private Toolbar toolbar;

		private Button continueButton;
		private Button backButton;

		protected FormHost()
		{
		}

		protected FormHost(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public abstract int Count { get; }

		/// <summary>
		/// Falls back to 0 before OnCreateView has created the pager or after
		/// ReleaseAndroidReferences has cleared it.
		/// </summary>
		public int CurrentPageIndex => this.pager?.CurrentItem ?? 0;

		protected Toolbar HostToolbar => this.toolbar;

		public abstract AndroidX.Fragment.App.Fragment Build(int position);

		protected abstract void OnFinishForm();

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.FormHostFragment, container, false);

			this.toolbar = view.FindViewById<Toolbar>(Resource.Id.app_toolbar);
			this.continueButton = view.FindViewById<Button>(Resource.Id.next_button);
			this.backButton = view.FindViewById<Button>(Resource.Id.prev_button);
			// The adapter works on the child fragment manager, so page fragments belong to this
			// fragment, and it receives this host as its page factory.
			this.adapter = new FormPagerAdapter2(this.ChildFragmentManager, this);
			this.pager = view.FindViewById<FormPager>(Resource.Id.form_viewpager);
			this.pager.Adapter = this.adapter;
			// Starts hidden; UpdateButtons below sets the final visibility from the chosen page
			// index.
			this.backButton.Visibility = ViewStates.Invisible;

			var pageIndex = 0;

			// On first creation the form opens at page 0; on re-creation the index is read from
			// the saved bundle.
			if (savedInstanceState != null)
			{
				pageIndex = savedInstanceState.GetInt(StringTable3.Get(16180));
			}

			// Jumps without animation so a re-created form appears directly on its page.
			this.pager.SetCurrentItem(pageIndex, false);

			this.UpdateNavigationIcon();
			this.UpdateButtons(pageIndex);

			return view;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// Stores the pager's current index, or 0 if no pager exists.
			outState.PutInt(StringTable3.Get(16060), this.CurrentPageIndex);
		}

		protected bool TryFindFragment<TFragment>(out TFragment fragment) where TFragment : AndroidX.Fragment.App.Fragment
		{
			// Matches the exact runtime type, so an instance of a subclass of TFragment is not
			// found; the first match among the child fragments wins.
			fragment = this.ChildFragmentManager.Fragments.
				FirstOrDefault(candidate => candidate.GetType() == typeof(TFragment)) as TFragment;
			return fragment != null;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Handlers are wired here and removed in OnPause, so clicks are handled only while the
			// fragment is resumed and each resume adds one subscription.
			this.toolbar.SetNavigationOnClickListener(this);
			this.continueButton.Click += this.OnContinueClicked;
			this.backButton.Click += this.OnBackClicked;
		}

		public override void OnPause()
		{
			this.toolbar.SetNavigationOnClickListener(null);
			this.continueButton.Click -= this.OnContinueClicked;
			this.backButton.Click -= this.OnBackClicked;

			base.OnPause();
		}

		/// <summary>
		/// Toolbar navigation click; hands off to the activity's back handling instead of moving
		/// the pager.
		/// </summary>
		public void OnClick(Android.Views.View view)
		{
			this.Activity.OnBackPressed();
		}

		/// <summary>
		/// Subclass hook: setting cancel to true stops navigation before the keyboard is hidden or
		/// the page changes.
		/// </summary>
		protected virtual void OnBeforePageChange(int position, bool forward, ref bool cancel)
		{
		}

		protected virtual void OnAfterPageChange(int position, bool forward)
		{
		}

		protected void NavigatePage(bool forward)
		{
			var cancel = false;
			var position = this.pager.CurrentItem;

			this.OnBeforePageChange(position, forward, ref cancel);

			if (cancel)
			{
				return;
			}

			this.HideKeyboard();

			if (forward)
			{
				// Example: with Count 3, forward from page 1 moves to page 2 and calls
				// OnAfterPageChange(2, true); forward from page 2 calls OnFinishForm instead and
				// the page stays.
				if (position < this.Count - 1)
				{
					this.pager.SetCurrentItem(++position, true);
					this.OnAfterPageChange(position, true);
				}
				else
				{
					this.OnFinishForm();
				}
			}
			else if (position > 0)
			{
				// Backward from page 0 changes nothing, but the buttons are still refreshed below.
				this.pager.SetCurrentItem(--position, true);
				this.OnAfterPageChange(position, false);
			}

			// Reads the index back from the pager so the buttons match the page actually shown.
			this.UpdateButtons(this.CurrentPageIndex);
		}

		private void OnContinueClicked(object sender, EventArgs e)
		{
			// Only an explicit false result blocks, so a null view model lets navigation proceed.
			if (this.ViewModel?.Validate(this.pager.CurrentItem) == false)
			return;

			this.NavigatePage(true);
		}

		private void OnBackClicked(object sender, EventArgs e)
		{
			// On the first page the click is ignored when the page fragment implements
			// IWizardButtonTitles and is either not added or has a non-empty previous-button
			// title; the adapter call produces that fragment through Build(0).
			if (this.pager.CurrentItem == 0)
			{
				var fragment = this.adapter.GetItem(0);

				if (fragment is IWizardButtonTitles titles)
				{
					if (!fragment.IsAdded || !string.IsNullOrEmpty(titles.GetPreviousButtonTitle()))
					return;
				}
			}

			this.NavigatePage(false);
		}

		private void UpdateButtons(int position)
		{
			// Back is hidden on the first page; the continue label switches to a different string
			// resource on the last page.
			this.backButton.Visibility = position <= 0 ? ViewStates.Invisible : ViewStates.Visible;
			this.continueButton.Text = this.GetString(position >= this.Count - 1 ? 2131953532 : 2131952856);
			this.UpdateNavigationIcon();
		}

		private void HideKeyboard()
		{
			// Without a focused view there is no window token to hide the soft keyboard from.
			var focusedView = this.Activity?.CurrentFocus;

			if (focusedView == null)
			return;

			(this.Activity.GetSystemService(StringTable3.Get(15917)) as InputMethodManager)
					?.HideSoftInputFromWindow(focusedView.WindowToken, HideSoftInputFlags.None);
		}

		private void UpdateNavigationIcon()
		{
			// The back icon appears only when neither this host nor the current page's fragment
			// implements ITopLevelPage; otherwise the navigation icon is removed.
			if (!(this is ITopLevelPage) && (!(this.adapter.GetItem(this.pager.CurrentItem) is ITopLevelPage)))
			{
				this.HostToolbar.SetNavigationIcon(Resource.Drawable.BackIconPadded);
				this.HostToolbar.SetNavigationContentDescription(2131951708);
				return;
			}

			this.HostToolbar.NavigationIcon = null;
		}

		protected override void ReleaseAndroidReferences()
		{
			base.ReleaseAndroidReferences();

			// The adapter is detached from the pager before either is disposed, and each field is
			// set to null so later calls find no disposed wrapper.
			if (this.pager != null)
			{
				this.pager.Adapter = null;
				this.pager.Dispose();
				this.pager = null;
			}

			this.adapter?.Dispose();
			this.adapter = null;

			this.toolbar?.Dispose();
			this.toolbar = null;

			this.continueButton?.Dispose();
			this.continueButton = null;

			this.backButton?.Dispose();
			this.backButton = null;
		}
	}
}
