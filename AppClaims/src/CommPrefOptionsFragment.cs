/*
 * Extends the radio-button choice screen for contact-type settings by showing a red error caption
 * whose clickable span runs the view model's update-contacts command. Values listed in
 * DisabledValues get greyed out and disabled after the base class has built the buttons.
 * DisabledValues is also saved and restored with the other state. The span is attached in OnResume
 * and removed in OnPause and on release, so it exists only while the fragment is resumed.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// The value type is nullable, so an available value may have no contact type; such entries are
    /// never disabled.
    /// </summary>
    public class CommPrefOptionsFragment : CommPrefBaseFragment<CommPrefEssentialSetting, CommPrefContactType?>
    {
        private const string DisabledOptionsKey = "commspref.topic.disabled.options";
        /// <summary>
        /// Created in OnCreateView; it stays non-null even when it could not be added to the
        /// layout.
        /// </summary>
        private TextView errorLabel;

        public CommPrefOptionsFragment()
        {
        }

        public CommPrefOptionsFragment(nint handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            errorLabel = new TextView(Activity) { Text = GetString(Resource.String.commspref_topics_required_error_message) };
            errorLabel.SetTextAppearance(Resource.Style.Caption_ErrorRed);
            var horizontalMargin = (int)Resources.GetDimension(Resource.Dimension.list_margin_left_right);
            var topMargin = (int)Resources.GetDimension(Resource.Dimension.single_and_a_half_dp);
            var errorLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent)
            {
                LeftMargin = horizontalMargin,
                RightMargin = horizontalMargin,
                TopMargin = topMargin,
                BottomMargin = horizontalMargin
            };
            var minViewHeight = Resources.GetDimension(Resource.Dimension.quad_and_a_half_dp);
            errorLabel.SetMinHeight((int)minViewHeight);
            
            
            // If the container layout is missing, the error label is not shown but the inflated
            // view is still returned.
            var parentView = view?.FindViewById<LinearLayout>(Resource.Id.fragmentCommPrefTopicPreferenceContainerLayout) as ViewGroup;
            if (parentView == null)
            {
                return view;
            }

            parentView.AddView(errorLabel, errorLayoutParams);
            
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // base.OnViewCreated has already added the radio buttons to this group, so they exist
            // when disabling runs.
            var radioGroup = view.FindViewById<BindableRadioGroup>(Resource.Id.fragmentRadioGroup);
            DisableUnavailableOptions(radioGroup);
            // Requests a redraw so the changed enabled states and colors are shown.
            view.Invalidate();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Paired with the removal in OnPause so that a resumed fragment never stacks a second
            // span.
            SpannableTextExtensions.AddClickableSpan(errorLabel, Resource.String.commspref_topics_disabled_options_update, Resource.Color.bravavelPaleOrange, OnUpdateContactsClicked);
        }

        public override void OnPause()
        {
            SpannableTextExtensions.RemoveClickableSpans(errorLabel);

            base.OnPause();
        }
        
        protected override void RestoreViewModel(Bundle savedInstanceState, CommPrefEssentialSetting viewModel)
        {
            base.RestoreViewModel(savedInstanceState, viewModel);

            // Uses its own key beside the base keys; a missing or malformed entry leaves
            // DisabledValues unchanged.
            var disabledOptionsContent = savedInstanceState.GetString("commspref.topic.disabled.options");
            if (!string.IsNullOrEmpty(disabledOptionsContent))
            {
                try
                {
                    var disabledOptions = JsonConvert.DeserializeObject<CommPrefContactType?[]>(disabledOptionsContent);
                    viewModel.DisabledValues = disabledOptions;
                }
                catch (JsonException)
                {
                }
            }
        }

        protected override void SaveViewModelState(Bundle savedInstanceState)
        {
            base.SaveViewModelState(savedInstanceState);

            // A null DisabledValues writes nothing, matching the restore, which skips missing
            // strings.
            if (ViewModel.DisabledValues != null)
            {
                var disabledOptions = JsonConvert.SerializeObject(ViewModel.DisabledValues);
                savedInstanceState.PutString("commspref.topic.disabled.options", disabledOptions);
            }

        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // Spans are removed before disposal in case release happens without a preceding
            // OnPause.
            if (errorLabel != null)
            {
                SpannableTextExtensions.RemoveClickableSpans(errorLabel);
            }
            errorLabel?.Dispose();
            errorLabel = null;
        }

        private void DisableUnavailableOptions(BindableRadioGroup radioGroup)
        {
            RadioButton radioButton = null;
            if (radioGroup != null)
            {
                CommPrefContactType?[] disabledValues = ViewModel.DisabledValues;
                // With no disabled values every button stays enabled and no children are visited.
                if (disabledValues != null && disabledValues.Any())
                {
                    for (int i = 0; i < radioGroup.ChildCount; i++)
                    {
                        radioButton = radioGroup.GetChildAt(i) as RadioButton;
                        if (radioButton != null)
                        {
                            // Child i is matched to AvailableValues[i], which relies on the group
                            // holding only the buttons added by the base class, in that order.
                            // Example: values [X, Y] with DisabledValues [Y] disables only the
                            // second child.
                            CommPrefContactType? commPrefContactType = ViewModel.AvailableValues[i];
                            if (commPrefContactType.HasValue && ViewModel.DisabledValues.Contains(commPrefContactType))
                            {
                                // Disabled buttons can't be checked by the user; the background
                                // and text colors mark them as unavailable.
                                radioButton.Enabled = false;
                                radioButton.SetBackgroundResource(Resource.Color.bravavelScar);
                                radioButton.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.bravavelDarkGrey)));
                            }
                        }
                    }
                }
            }
        }

        private void OnUpdateContactsClicked()
        {
            // Runs with a null parameter from the error label's clickable span.
            ViewModel.GoToUpdateContactsCommand.Execute(null);
        }
    }
}
