/*
 * Shows a popup screen whose title and HTML body come from PopupViewModel, using a toolbar, a
 * WebView and a bottom button bar. OnActivityCreated reads the popup type and passes it to
 * ShowPopup on the view model. On first creation the type comes from the parameter store entry
 * tied to the host activity's intent; on recreation it comes from JSON saved in
 * OnSaveInstanceState. Bindings then push title and content changes into the toolbar and the
 * WebView, which loads the content against the asset folder with the Markdown and Table stylesheet
 * links in front. The toolbar back icon and the primary button both close the popup:
 * ContactsActivity is brought to the front and the fragment back stack is popped.
 */
namespace App.Claims
{
    using System;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Webkit;
    using AndroidX.AppCompat.App;
    using AndroidX.AppCompat.Widget;
    using Autofac;
    using Bravavel.Mobile.MyBravavel.Core.Services.DialogService;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines the <see cref="PopupScreenFragment" />.
    /// </summary>
    public class PopupScreenFragment : BaseFragment<PopupViewModel>, Android.Views.View.IOnClickListener
    {
        /// <summary>
        /// Prepended by UpdateWebView to every non-empty content string so the Markdown stylesheet
        /// link comes before the markup.
        /// </summary>
        private const string UniqueTag = "<link rel=\"stylesheet\" type=\"text/css\" href=\"Markdown.css\" />";
        /// <summary>
        /// Placed after UniqueTag in the page, so rules in Table.css come later in the cascade than
        /// those in Markdown.css.
        /// </summary>
        private const string Table = "<link rel=\"stylesheet\" type=\"text/css\" href=\"Table.css\" />";
        /// <summary>
        /// Bundle key under which the serialized popup type survives recreation.
        /// </summary>
        private const string Key = "popupScreen.type";
        private readonly Lazy<IParameterStore> parameterStore;
        private Toolbar toolbar;
        private WebView popupWebview;
        private BottomButtonBar buttonBar;
        /// <summary>
        /// Set by GetArgumentValues and written out by OnSaveInstanceState; it keeps its default
        /// value until set.
        /// </summary>
        private PopupScreenType popupScreenType;

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupScreenFragment"/> class.
        /// </summary>
        public PopupScreenFragment()
        {
            // Deferred, so the parameter store is resolved only when GetArgumentValues reads the
            // popup type.
            this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupScreenFragment"/> class.
        /// </summary>
        /// <param name="popupType">Popup type.</param>
        public PopupScreenFragment(PopupScreenType popupType)
        {
            this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            // The type goes straight to the view model and is not stored in popupScreenType.
            // OnActivityCreated can later call ShowPopup again with the type it reads from the
            // intent or the saved state.
            this.ViewModel.ShowPopup(popupType);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupScreenFragment"/> class.
        /// This one will be used by the runtime.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        public PopupScreenFragment(IntPtr handle, JniHandleOwnership transfer)
          : base(handle, transfer)
        {
            this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// The OnCreateView.
        /// </summary>
        /// <param name="inflater">The inflater<see cref="LayoutInflater" />.</param>
        /// <param name="container">The container<see cref="ViewGroup" />.</param>
        /// <param name="savedInstanceState">The savedInstanceState<see cref="Bundle" />.</param>
        /// <returns>The <see cref="Android.Views.View" />.</returns>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With attachToRoot false, the fragment manager adds the returned view to the
            // container itself.
            Android.Views.View root = inflater.Inflate(Resource.Layout.fragment_custom_popup, container, false);

            if (root == null)
            {
                return null;
            }

            // FindViewById returns null for a missing id; OnActivityCreated null-checks
            // popupWebview and buttonBar before using them.
            this.toolbar = root.FindViewById<Toolbar>(Resource.Id.toolbar);
            this.popupWebview = root.FindViewById<WebView>(Resource.Id.popup_webview);
            this.buttonBar = root.FindViewById<BottomButtonBar>(Resource.Id.bottomButtonBar);

            return root;
        }

        /// <summary>
        /// The OnActivityCreated.
        /// </summary>
        /// <param name="savedInstanceState">The savedInstanceState<see cref="Bundle" />.</param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Direct cast: a host that is not an AppCompatActivity throws here, while a null
            // Activity passes through and skips the action bar setup.
            var activity = (AppCompatActivity)this.Activity;
            if (activity != null)
            {
                // This takes whatever title the view model holds now; later changes reach the
                // toolbar through the UpdateTitle binding.
                activity.Title = this.ViewModel.PopupScreenTitle;
                activity.SetSupportActionBar(this.toolbar);
                var actionBar = activity.SupportActionBar;

                if (actionBar != null)
                {
                    actionBar.SetDisplayShowTitleEnabled(true);
                }
            }

            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_back_chevron_left_24);
            this.toolbar.SetNavigationContentDescription(Resource.String.popupScreen_ButtonClose_AccessibilityText);
            // The back icon is handled by this fragment's OnClick, which closes the popup.
            this.toolbar.SetNavigationOnClickListener(this);
            this.toolbar.SetCollapsible(false);

            if (this.popupWebview != null)
            {
                this.popupWebview.Settings.SetSupportZoom(false);
                // SingleColumn lays the content out in one column that fits the screen width.
                this.popupWebview.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
            }

            if (this.buttonBar != null)
            {
                this.buttonBar.PrimaryClick = new ActionCommand(this.ClosePopup, false);
            }

            // Runs last, after the views are set up, so content that ShowPopup produces reaches a
            // configured WebView through the bindings.
            this.GetArgumentValues(savedInstanceState);
        }

        /// <summary>
        /// The OnSaveInstanceState.
        /// </summary>
        /// <param name="outState">The outState<see cref="Bundle" />.</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // Written before the base call so the key is in outState for recreation;
            // GetArgumentValues reads it back when savedInstanceState is non-null.
            string serializedObject = JsonConvert.SerializeObject(this.popupScreenType);

            outState.PutString(Key, serializedObject);
            base.OnSaveInstanceState(outState);
        }

        /// <inheritdoc/>
        public void OnClick(Android.Views.View v)
        {
            this.ClosePopup();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Each binding reruns its handler whenever the watched view-model property changes.
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PopupScreenTitle, ListStyle.First, null, null).WhenSourceChanges(this.UpdateTitle));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PopupScreenContent, ListStyle.First, null, null).WhenSourceChanges(this.UpdateWebView));
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // Each view is disposed and its field set to null; UpdateTitle checks the toolbar for
            // null, so later title changes are skipped.
            if (this.toolbar != null)
            {
                this.toolbar.Dispose();
                this.toolbar = null;
            }

            if (this.popupWebview != null)
            {
                this.popupWebview.Dispose();
                this.popupWebview = null;
            }

            if (this.buttonBar != null)
            {
                this.buttonBar.Dispose();
                this.buttonBar = null;
            }

            base.ReleaseAndroidReferences();
        }

        private void ClosePopup()
        {
            var intent = new Android.Content.Intent(this.Activity, typeof(ContactsActivity));
            // ReorderToFront brings an existing ContactsActivity instance to the top of the task
            // instead of starting a second one.
            intent.AddFlags(Android.Content.ActivityFlags.ReorderToFront);
            this.StartActivity(intent);
            // Removes the top entry of the host's fragment back stack; Activity must be non-null
            // here.
            this.Activity.SupportFragmentManager.PopBackStack();
        }

        private void GetArgumentValues(Bundle savedInstanceState)
        {
            try
            {
                string mSource;
                Android.Content.Intent intent;
                var popupActivity = this.Activity as Android.App.Activity;
                if (popupActivity == null)
                {
                    intent = null;
                }
                else
                {
                    intent = popupActivity.Intent;
                }

                // First creation reads the parameter store entry tied to the intent. Every other
                // case goes to the Bundle branch, including a null intent with no saved state.
                if (savedInstanceState == null && intent != null)
                {
                    this.popupScreenType = this.parameterStore.Value.GetAndRemoveParameter<PopupScreenType>(intent);
                }
                else
                {
                    // When savedInstanceState is null this throws NullReferenceException; the
                    // catch below absorbs it, so ShowPopup is not called.
                    mSource = savedInstanceState.GetString(Key);

                    // A missing or empty entry leaves popupScreenType unchanged, and ShowPopup
                    // still runs with that value.
                    if (!string.IsNullOrEmpty(mSource))
                    {
                        this.popupScreenType = JsonConvert.DeserializeObject<PopupScreenType>(mSource);
                    }
                }

                // Reached only when nothing above threw; a caught exception leaves the view
                // model's popup as it was.
                this.ViewModel.ShowPopup(this.popupScreenType);
            }
            catch (NullReferenceException)
            {
            }
            catch (Java.Lang.IllegalStateException)
            {
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
        }

        private void UpdateTitle()
        {
            // A null or empty title becomes an empty string, so the toolbar shows no title.
            var popupScreenTitle = string.IsNullOrEmpty(this.ViewModel.PopupScreenTitle) ? string.Empty : this.ViewModel.PopupScreenTitle;
            if (this.toolbar != null)
            {
                this.toolbar.Title = popupScreenTitle;
            }
        }

        private void UpdateWebView()
        {
            // Empty content loads an empty page with no stylesheet; otherwise, for example,
            // "<p>x</p>" becomes the Markdown and Table links followed by "<p>x</p>".
            var popupScreenContent = string.IsNullOrEmpty(this.ViewModel.PopupScreenContent) ? string.Empty : UniqueTag + Table + this.ViewModel.PopupScreenContent;
            // The asset base URL makes the relative Markdown.css and Table.css links resolve
            // inside the app's assets folder.
            this.popupWebview.LoadDataWithBaseURL("file:///android_asset/", popupScreenContent, "text/html", "UTF-8", string.Empty);
        }
    }
}
