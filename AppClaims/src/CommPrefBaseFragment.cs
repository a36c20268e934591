/*
 * Shows a full-screen choice between a setting's available values as a column of radio buttons,
 * with a title, a description and a toolbar close button that pops the fragment off the back
 * stack. On a first creation the view model is taken from the parameter store using the activity
 * intent and registered with the view model locator. On re-creation the registered instance is
 * resolved and refilled from the saved bundle. The radio buttons are built in the order of
 * AvailableValues, and a parallel array of their view ids lets bindings convert between a value
 * and a checked id in both directions.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Autofac;
using Newtonsoft.Json;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// Generic over the view model and the value type it selects, so subclasses only fix those two
    /// types and may extend the saved state.
    /// </summary>
    public class CommPrefBaseFragment<TViewModel, TValue> : BaseFragment<TViewModel>, View.IOnClickListener where TViewModel : SelectionSetting<TValue>
    {
        private const string SelectedOptionKey = "commspref.topic.selected.option";
        private const string TitleKey = "commspref.topic.title";
        private const string DescriptionKey = "commspref.topic.description";
        private readonly Lazy<IParameterStore> parameterStore;
        /// <summary>
        /// Parallel to ViewModel.AvailableValues: the id at index i belongs to the button for
        /// AvailableValues[i].
        /// </summary>
        private int[] radioButtonIds;
        private Toolbar toolbar;
        private TextView titleLabel;
        private TextView descriptionLabel;
        private BindableRadioGroup valueGroup;

        protected CommPrefBaseFragment()
        {
            // The store is resolved from the container only on first use, so constructing the
            // fragment does not touch the container.
            parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        protected CommPrefBaseFragment(nint handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            // Same lazy resolution as the default constructor, for fragments re-created from an
            // existing Java handle.
            parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_topic_preference_detail, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            valueGroup = view.FindViewById<BindableRadioGroup>(Resource.Id.fragmentRadioGroup);
            toolbar = view.FindViewById<Toolbar>(Resource.Id.fragmentToolbar);
            descriptionLabel = view.FindViewById<TextView>(Resource.Id.fragmentDescriptionTextView);
            titleLabel = view.FindViewById<TextView>(Resource.Id.fragmentTitleTextView);
            // Runs after all four views are found, because InitializeOptions writes the toolbar
            // title and adds buttons to the radio group.
            InitializeOptions(savedInstanceState);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Toolbar setup needs the support action bar API, so it is skipped entirely when the
            // host is not an AppCompatActivity.
            AppCompatActivity appCompatActivity = Activity as AppCompatActivity;
            if (appCompatActivity == null)
            {
                return;
            }

            toolbar.Title = ViewModel.Category;
            appCompatActivity.SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.IconClose);
            toolbar.SetNavigationContentDescription(Resource.String.accessibility_description_close_modal);
            // Taps on the close icon reach OnClick, which pops the back stack.
            toolbar.SetNavigationOnClickListener(this);
            toolbar.SetCollapsible(false);
            appCompatActivity.SupportActionBar.SetDisplayShowTitleEnabled(true);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            SaveViewModelState(outState);
        }

        public void OnClick(View v)
        {
            Activity.SupportFragmentManager.PopBackStackImmediate();
        }

        protected virtual void RestoreViewModel(Bundle savedInstanceState, TViewModel viewModel)
        {
            // Bundle.GetString returns null for a missing key, so Title and Description are set to
            // null when nothing was saved for them.
            string title = savedInstanceState.GetString("commspref.topic.title");
            string description = savedInstanceState.GetString("commspref.topic.description");
            string selectedOption = savedInstanceState.GetString("commspref.topic.selected.option");
            // Value is only written when a non-empty string was saved; a malformed string is
            // swallowed, leaving the view model's current Value unchanged.
            if (!string.IsNullOrEmpty(selectedOption))
            {
                try
                {
                    var selectedValue = JsonConvert.DeserializeObject<TValue>(selectedOption);
                    viewModel.Value = selectedValue;
                }
                catch (JsonException)
                {
                }
            }

            viewModel.Title = title;
            viewModel.Description = description;
        }

        protected virtual void SaveViewModelState(Bundle outState)
        {
            outState.PutString("commspref.topic.title", ViewModel.Title);
            outState.PutString("commspref.topic.description", ViewModel.Description);
            // A null Value writes no key, which RestoreViewModel reads back as "leave Value as
            // is".
            if (ViewModel.Value != null)
            {
                // TValue is stored as JSON so any serializable value type fits in a bundle string;
                // for a bool it is stored as "true" or "false".
                var value = JsonConvert.SerializeObject(ViewModel.Value);
                outState.PutString("commspref.topic.selected.option", value);
            }
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => ViewModel.Description, () => descriptionLabel.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => ViewModel.Title, () => titleLabel.Text, ListStyle.Third, null, null));
            // Two-way binding between the selected value and the checked radio button, going
            // through the parallel id array.
            this.RegisterBinding(BindingFactory.SetBinding<TValue, int>(this, () => ViewModel.Value, () => valueGroup.CheckedId, ListStyle.Fourth, default(TValue), default(TValue))
                .ConvertSourceToTarget(GetRadioButtonId)
                .ConvertTargetToSource(GetValueForRadioButtonId)
                .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>("CheckedChange"));
        }

        protected override void ReleaseAndroidReferences()
        {

            base.ReleaseAndroidReferences();

            // Each view is disposed only if it was set and the field is cleared afterwards, so
            // this can run before OnViewCreated or more than once.
            TextView title = titleLabel;
            if (title != null)
            {
                title.Dispose();
            }

            titleLabel = null;
            BindableRadioGroup radioGroup = valueGroup;
            if (radioGroup != null)
            {
                radioGroup.Dispose();
            }

            valueGroup = null;
            Toolbar bar = toolbar;
            if (bar != null)
            {
                bar.Dispose();
            }

            toolbar = null;
            TextView description = descriptionLabel;
            if (description != null)
            {
                description.Dispose();
            }

            descriptionLabel = null;
            
        }

        private void InitializeOptions(Bundle savedInstanceState)
        {
            Intent intent = Activity.Intent;
            if (savedInstanceState == null)
            {
                // The parameter is removed as it is read; the registration below becomes the
                // source for later re-creations.
                TViewModel storedViewModel = parameterStore.Value.GetAndRemoveParameter(intent) as TViewModel;
                if (storedViewModel != null)
                {
                    ViewModelLocator.Instance.Register(storedViewModel);
                }
            }
            else
            {
                // After re-creation the intent parameter has already been consumed, so the
                // instance registered earlier is resolved and refilled from the bundle.
                var viewModel = ViewModelLocator.Instance.Resolve<TViewModel>();
                RestoreViewModel(savedInstanceState, viewModel);
            }
            
            toolbar.Title = ViewModel.Category;

            var radioButtonIdList = new List<int>();
            TValue[] availableValues = ViewModel.AvailableValues;
            // One button per available value, added in order so that child and array positions
            // line up with AvailableValues.
            for (int i = 0; i < availableValues.Length; i++)
            {
                TValue value = availableValues[i];
                var layoutParams = new RadioGroup.LayoutParams(RadioGroup.LayoutParams.MatchParent, RadioGroup.LayoutParams.WrapContent)
                {
                    Weight = 1f,
                    MarginStart = (int)DensityExtensions.ToPixels(4f),
                    MarginEnd = (int)DensityExtensions.ToPixels(4f)
                };
                // The theme wrapper applies the inset radio button style to buttons created in
                // code.
                var appCompatRadioButton = new AppCompatRadioButton(new ContextThemeWrapper(Context, Resource.Style.AppTheme_RadioButton_Inset), null, 0);
                // Generated ids are unique within the view hierarchy; they are what the binding
                // converts values to and from.
                appCompatRadioButton.Id = View.GenerateViewId();
                appCompatRadioButton.LayoutParameters = layoutParams;
                appCompatRadioButton.Text = ViewModel.GetValueLabel(value);
                appCompatRadioButton.Gravity = GravityFlags.Center;
                radioButtonIdList.Add(appCompatRadioButton.Id);
                valueGroup.AddView(appCompatRadioButton);
            }

            radioButtonIds = radioButtonIdList.ToArray();
        }

        /// <summary>
        /// Value must be one of AvailableValues. Example: values [true, false] with ids [a, b];
        /// false is found at index 1, so the result is b.
        /// </summary>
        private int GetRadioButtonId(TValue value)
        {
            int index = System.Array.IndexOf(ViewModel.AvailableValues, value);
            return radioButtonIds[index];
        }

        /// <summary>
        /// Reverse lookup: checked id b is found at index 1 of radioButtonIds, so the result is
        /// AvailableValues[1].
        /// </summary>
        private TValue GetValueForRadioButtonId(int radioButtonId)
        {
            int index = System.Array.IndexOf(radioButtonIds, radioButtonId);
            return ViewModel.AvailableValues[index];
        }
    }
}
