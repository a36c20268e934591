/*
 * Feeds a grouped RecyclerView list of settings: each Table becomes a section item and each Column
 * a row item, built from two inflated layouts. Rows get an icon looked up by their ClaimCategory,
 * and only rows of type Third show a switch whose enabled and checked states follow the view
 * model's biometric flags. The adapter listens to the view model's PropertyChanged to refresh
 * either that one switch row or the whole list. It turns a row selection into
 * MenuItemTappedCommand with the row's category. Both subscriptions are made in the view-model
 * constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    public class SettingsAdapter : GroupedAdapter<Table, Column>
    {
        /// <summary>
        /// Maps each row category to its drawable; a category missing here yields no icon, as
        /// GetIconResource shows.
        /// </summary>
        private static readonly Dictionary<ClaimCategory, int> RowTypeIconList = new Dictionary<ClaimCategory, int>
        {
            { ClaimCategory.First, Resource.Drawable.ic_settings_shield },
            { ClaimCategory.Second, Resource.Drawable.ic_key },
            { ClaimCategory.Third, Resource.Drawable.ic_settings_biometric },
            { ClaimCategory.Fourth, Resource.Drawable.account_circle },
            { ClaimCategory.Fifth, Resource.Drawable.notification },
            { ClaimCategory.Sixth, Resource.Drawable.settingsdigicard }
        };

        /// <summary>
        /// Set only by the public constructor; it stays null when the runtime builds the adapter
        /// through the JNI constructor, which is why Dispose checks it.
        /// </summary>
        private readonly SettingsViewModel viewModel;

        public SettingsAdapter(SettingsViewModel settingsViewModel)
        {
            viewModel = settingsViewModel;
            // These subscriptions tie the adapter to the view model until Dispose removes both
            // handlers, so the adapter must be disposed to let go of the view model.
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            SelectionChanged += OnSelectionChanged;
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java object; no handlers are attached here, so
        /// selection never runs the menu command and no view-model changes are followed.
        /// </summary>
        public SettingsAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            SelectionChanged -= OnSelectionChanged;
            base.Dispose(disposing);
        }

        protected override ChoiceViewHolder CreateSectionViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            var view = inflater?.Inflate(Resource.Layout.sac_share_settings_section, parent, false);
            return new ChoiceViewHolder(view);
        }

        protected override ChoiceViewHolder CreateRowViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            var view = inflater?.Inflate(Resource.Layout.sac_share_settings_row, parent, false);
            return new ChoiceViewHolder(view);
        }

        /// <summary>
        /// The header text is set even when the header ends up hidden; it hides when the title is
        /// null or empty or when HasHeader is false.
        /// </summary>
        protected override void BindSectionViewHolder(ChoiceViewHolder holder, Table section, int position)
        {
            var headerTextView = holder.FindViewById<TextView>(Resource.Id.SDMSettingsHeaderText);
            if (headerTextView == null)
            {
                // A layout without the header TextView leaves the section item unbound, including
                // its layout params.
                return;
            }

            headerTextView.Text = section.Title;

            if (string.IsNullOrEmpty(section.Title) || !section.HasHeader)
            {
                headerTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                headerTextView.Visibility = ViewStates.Visible;
            }

            ApplyHeaderLayoutParams(headerTextView, position);

            // Passes whether the header is hidden, so ApplyRowLayoutParams gives a header-less
            // section item a fixed height instead of wrapping.
            ApplyRowLayoutParams(holder.ItemView, headerTextView.Visibility == ViewStates.Gone);
        }

        protected override void BindRowViewHolder(ChoiceViewHolder holder, Table section, Column row, int sectionPosition, int rowPosition)
        {
            var iconImageView = holder.FindViewById<ImageView>(Resource.Id.SDMSettingsIconImageView);
            if (iconImageView != null)
            {
                // Categories without an entry in RowTypeIconList hide the icon view rather than
                // keep an image from a recycled holder.
                var iconResource = GetIconResource(row.RowType);

                if (iconResource != null)
                {
                    iconImageView.Visibility = ViewStates.Visible;
                    iconImageView.SetImageResource(iconResource.Value);
                }
                else
                {
                    iconImageView.Visibility = ViewStates.Gone;
                }
            }

            var switchView = holder.FindViewById<Switch>(Resource.Id.SDMSettingsSwitch);
            if (switchView != null)
            {
                // Every bound row resets all three switch properties, so a recycled holder that
                // last showed the Third row does not keep a stale state; the switch is only
                // visible for Third.
                switchView.Visibility = row.RowType == ClaimCategory.Third ? ViewStates.Visible : ViewStates.Gone;
                switchView.Enabled = viewModel.IsBiometricIdAvailable;
                switchView.Checked = viewModel.EnableBiometricId;
            }

            var titleView = holder.FindViewById<TextView>(Resource.Id.SDMSettingsRowText);
            titleView.Text = row.Title;

            // Rows in untitled sections get the regular style centered; rows in titled sections
            // get the large style aligned to the start.
            ApplyRowTitleTextStyle(titleView, string.IsNullOrEmpty(section.Title));

            // Only the last row of a titled section gets a box_75 bottom margin on its separator
            // view.
            ApplyRowSeparatorVisibility(holder.FindViewById<View>(Resource.Id.rowSeparator), section.Rows.LastOrDefault() == row && !string.IsNullOrEmpty(section.Title));
        }

        private void ApplyRowSeparatorVisibility(View rowBackground, bool removeHeaderMargin)
        {
            // Falls back to 0 when the context or its resources are missing.
            int topMargin = rowBackground.Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.box_75) ?? 0;

            var layoutParams = (rowBackground.LayoutParameters as ViewGroup.MarginLayoutParams);
            if (layoutParams != null)
            {
                // Setting 0 in the other case clears a margin a recycled view got as an earlier
                // last row; layout params that carry no margins are left alone.
                layoutParams.BottomMargin = removeHeaderMargin ? topMargin : 0;
            }
        }

        private void ApplyHeaderLayoutParams(TextView headerTextView, int position)
        {
            if (headerTextView == null)
            {
                return;
            }

            // Fresh params replace whatever the layout set: the item at adapter position 0 gets no
            // top margin, every later header a box_100 top margin, or 0 if resources are missing.
            LinearLayout.LayoutParams headerTextLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            if (position == 0)
            {
                headerTextLayoutParams.TopMargin = 0;
            }
            else
            {
                headerTextLayoutParams.Height = LinearLayout.LayoutParams.WrapContent;
                headerTextLayoutParams.TopMargin = headerTextView.Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.box_100) ?? 0;
            }

            headerTextView.LayoutParameters = headerTextLayoutParams;
        }

        private void ApplyRowLayoutParams(View itemView, bool shouldBeVisible)
        {
            int heightSize = itemView.Context?.Resources?.GetDimensionPixelSize(Resource.Dimension.box_100) ?? 0;
            // With the header hidden the item takes a fixed box_100 height (0 if resources are
            // unavailable); with it shown the item wraps its content.
            int height = shouldBeVisible ? heightSize : LinearLayout.LayoutParams.WrapContent;

            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, height);

            itemView.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// A false flag picks the large style with start alignment; true picks the regular style
        /// centered.
        /// </summary>
        private void ApplyRowTitleTextStyle(TextView titleView, bool istyleLarge)
        {
            if (!istyleLarge)
            {
                titleView.SetTextAppearance(Resource.Style.SacShareAndSettingsTitleLarge);
                titleView.TextAlignment = Android.Views.TextAlignment.TextStart;
                return;
            }

            titleView.SetTextAppearance(Resource.Style.SacShareAndSettingsTitle);
            titleView.TextAlignment = Android.Views.TextAlignment.Center;
        }

        /// <summary>
        /// Two property names are handled: one refreshes only the row of type Third, the other
        /// rebinds every item; any other name is ignored.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == StringTable3.Get(8863))
            {
                Table section = GetBiometricLanguageSection();
                Column biometricRow = section.Rows.FirstOrDefault(row => row.RowType == ClaimCategory.Third);
                // The adapter index is the section's position plus the row's index within it plus
                // one to step past the section item itself; for example, a section at position 3
                // whose Third row is at index 1 refreshes item 5.
                int itemIndex = GetSectionPosition(section) + section.Rows.IndexOf(biometricRow) + 1;

                NotifyItemChanged(itemIndex);
                return;
            }

            if (e.PropertyName == StringTable3.Get(8806))
            {
                NotifyDataSetChanged();
            }
        }

        private Table GetBiometricLanguageSection()
        {
            // Returns the first section holding a row of type Third; sections with null Rows are
            // skipped through the == true comparison, and null comes back when none match.
            return viewModel.Sections.FirstOrDefault(section => section.Rows?.Any(r => r.RowType == ClaimCategory.Third) == true);
        }

        private void OnSelectionChanged(object sender, System.EventArgs e)
        {
            if (SelectedItem == null)
            {
                return;
            }

            // The finally block clears the selection even if the command throws; if clearing
            // raises SelectionChanged again, the null check above ends that nested call.
            try
            {
                var selectedRow = SelectedItem;
                viewModel.MenuItemTappedCommand.Execute(selectedRow.RowType);
            }
            finally
            {
                SelectedItem = null;
            }
        }

        private static int? GetIconResource(ClaimCategory rowType)
        {
            // Categories absent from RowTypeIconList return null, which BindRowViewHolder turns
            // into a hidden icon.
            return RowTypeIconList.TryGetValue(rowType, out int resourceId) ? resourceId : null;
        }
    }
}
