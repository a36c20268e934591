/*
 * Feeds a sectioned settings list in a RecyclerView from a SettingsViewModel, where each GridTable
 * becomes a header item and each GridColumn a row item, inflated from two layouts and bound
 * through the SectionedAdapter base. Rows get an icon chosen by RowType, a switch shown only on
 * the biometric row, and a title style that depends on whether their section has a title. The
 * adapter listens to the view model's PropertyChanged to refresh either one row or the whole list.
 * It forwards row taps through SelectionChanged to MenuItemTappedCommand. Dispose removes both
 * subscriptions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunityToolkit.Mvvm.ComponentModel;
using View = Android.Views.View;

namespace App.Claims
{
    public class SettingsAdapter : SectionedAdapter<GridTable, GridColumn>
    {
        /// <summary>
        /// Icon drawable per row type. A row type missing from this map makes ToPlatform return
        /// null, which hides the row's image view.
        /// </summary>
        private static readonly Dictionary<RowDescriptor, int> RowTypeIconMappings = new Dictionary<RowDescriptor, int>
        {
            { RowDescriptor.Language, 2131231183 },
            { RowDescriptor.Marketing, 2131231138 },
            { RowDescriptor.Biometric, 2131231182 },
            { RowDescriptor.ChangePassword, 2131230839 },
            { RowDescriptor.Tutorial, 2131231523 },
            { RowDescriptor.CrossBorderPreference, 2131231621 }
        };

        private readonly SettingsViewModel _viewModel;

        /// <summary>
        /// Subscribes to the view model and to its own selection event, and Dispose undoes both,
        /// since the view model's event otherwise keeps a reference to this adapter.
        /// </summary>
        public SettingsAdapter(SettingsViewModel viewModel)
        {
            this._viewModel = viewModel;
            this._viewModel.PropertyChanged += this.ViewModelOnPropertyChanged;
            this.SelectionChanged += this.OnSelectionChanged;
        }

        /// <summary>
        /// Runtime-created instance with no view model, which is why Dispose checks _viewModel for
        /// null before unsubscribing.
        /// </summary>
        public SettingsAdapter(nint handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (this._viewModel != null)
            {
                this._viewModel.PropertyChanged -= this.ViewModelOnPropertyChanged;
            }
            this.SelectionChanged -= this.OnSelectionChanged;
            base.Dispose(disposing);
        }

        protected override ItemViewHolder2 CreateSectionViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            var view = inflater?.Inflate(2131558813, parent, false);
            return new ItemViewHolder2(view);
        }

        protected override ItemViewHolder2 CreateRowViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            var view = inflater?.Inflate(2131558812, parent, false);
            return new ItemViewHolder2(view);
        }

        /// <summary>
        /// Holders are recycled, so visibility is set on both branches. A header with a non-empty
        /// title is still hidden when HasHeader is false.
        /// </summary>
        protected override void BindSectionViewHolder(ItemViewHolder2 holder, GridTable section, int position)
        {
            var titleLabel = holder.FindView<TextView>(2131363749);
            if (titleLabel == null)
            {
                return;
            }

            titleLabel.Text = section.Title;
            if (string.IsNullOrEmpty(section.Title) || !section.HasHeader)
            {
                titleLabel.Visibility = ViewStates.Gone;
            }
            else
            {
                titleLabel.Visibility = ViewStates.Visible;
            }

            // Visibility has to be settled first because the item view height set next depends on
            // whether the title is gone.
            this.SetTitleLayoutParams(titleLabel, position);
            this.SetHolderLayoutParams(holder.ItemView, titleLabel.Visibility == ViewStates.Gone);
        }

        /// <summary>
        /// Every part of the row is set on each bind because a recycled holder may still show
        /// another row's icon, switch or style.
        /// </summary>
        protected override void BindRowViewHolder(ItemViewHolder2 holder, GridTable section, GridColumn item, int sectionPosition, int rowPosition)
        {
            var imageView = holder.FindView<ImageView>(2131363734);
            var @switch = holder.FindView<Switch>(2131363735);
            var rowTitle = holder.FindView<TextView>(2131363736);

            if (imageView != null)
            {
                var imageResId = ToPlatform(item.RowType);
                if (imageResId != null)
                {
                    imageView.Visibility = ViewStates.Visible;
                    imageView.SetImageResource(imageResId.Value);
                }
                else
                {
                    imageView.Visibility = ViewStates.Gone;
                }
            }

            if (@switch != null)
            {
                // Enabled and Checked are copied from the view model for every row, but only the
                // biometric row makes the switch visible.
                @switch.Visibility = item.RowType == RowDescriptor.Biometric ? ViewStates.Visible : ViewStates.Gone;
                @switch.Enabled = this._viewModel.IsBiometricIdAvailable;
                @switch.Checked = this._viewModel.EnableBiometricId;
            }

            rowTitle.Text = item.Title;
            // Rows of a section with an empty title get centred text and the other text
            // appearance.
            this.SetRowTitleLayoutParams(rowTitle, string.IsNullOrEmpty(section.Title));
            // True only for the last row of a titled section; with rows A, B and C, only C passes
            // true.
            this.ToggleRowDividerVisibility(holder.FindView<View>(2131362795),
                section.Rows.LastOrDefault() == item && !string.IsNullOrEmpty(section.Title));
        }

        /// <summary>
        /// When hide is true, the divider's bottom margin becomes the divider dimension in pixels,
        /// otherwise it resets to zero for recycled views. Without a context the size is zero, and
        /// without margin layout params nothing changes.
        /// </summary>
        private void ToggleRowDividerVisibility(View dividerView, bool hide)
        {
            var rowDividerHeight = dividerView.Context?.Resources?.GetDimensionPixelSize(2131165896) ?? 0;
            if (dividerView.LayoutParameters is ViewGroup.MarginLayoutParams dividerViewLayoutParams)
            {
                dividerViewLayoutParams.BottomMargin = hide ? rowDividerHeight : 0;
            }
        }

        /// <summary>
        /// The header at adapter position 0 gets no top margin, and every later header gets the
        /// dimension as its top margin. New params replace whatever the recycled view carried.
        /// </summary>
        private void SetTitleLayoutParams(TextView titleTextView, int position)
        {
            if (titleTextView == null)
            {
                return;
            }

            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            if (position == 0)
            {
                layoutParams.TopMargin = 0;
            }
            else
            {
                layoutParams.Height = ViewGroup.LayoutParams.WrapContent;
                layoutParams.TopMargin = titleTextView.Context?.Resources?.GetDimensionPixelSize(2131165887) ?? 0;
            }

            titleTextView.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// A header whose title is gone gets a fixed height from the same dimension used as the
        /// title top margin, leaving only a gap, while a visible title lets the item wrap its
        /// content.
        /// </summary>
        private void SetHolderLayoutParams(View holder, bool hideRows)
        {
            var rowDefaultHeight = holder.Context?.Resources?.GetDimensionPixelSize(2131165887) ?? 0;
            var height = hideRows ? rowDefaultHeight : ViewGroup.LayoutParams.WrapContent;
            var layoutParams = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                height);
            holder.LayoutParameters = layoutParams;
        }

        private void SetRowTitleLayoutParams(TextView rowTitle, bool hideRows)
        {
            if (hideRows)
            {
                rowTitle.SetTextAppearance(2132017545);
                rowTitle.TextAlignment = TextAlignment.Center;
            }
            else
            {
                rowTitle.SetTextAppearance(2132017546);
                rowTitle.TextAlignment = TextAlignment.TextStart;
            }
        }

        /// <summary>
        /// Compares the changed property name against two strings from the string table. The first
        /// match rebinds only the biometric row, and the second rebinds the whole list.
        /// </summary>
        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            if (propertyName == ResourceStrings.GetString(18299))
            {
                var section = this.GetBiometricSection();
                var item = section.Rows.FirstOrDefault(r => r.RowType == RowDescriptor.Biometric);
                // Adapter position of the biometric row is the section's position from
                // CalculatePosition plus the row's index in the section plus one; a section at 3
                // with the row at index 1 gives 5.
                var position = this.CalculatePosition(section) + section.Rows.IndexOf(item) + 1;
                this.NotifyItemChanged(position);
            }
            else if (propertyName == ResourceStrings.GetString(18313))
            {
                this.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// First section whose rows include a biometric row. Sections with null Rows are skipped.
        /// </summary>
        private GridTable GetBiometricSection() => this._viewModel.Sections.FirstOrDefault(s => s.Rows != null && s.Rows.Any(r => r.RowType == RowDescriptor.Biometric));

        /// <summary>
        /// Turns a row tap into MenuItemTappedCommand with that row's RowType. Events with no
        /// selected row are ignored, and the finally block clears the selection even if the command
        /// throws.
        /// </summary>
        private void OnSelectionChanged(object sender, System.EventArgs e)
        {
            if (this.SelectedItem == null)
            {
                return;
            }

            try
            {
                var selectedItem = this.SelectedItem;
                this._viewModel.MenuItemTappedCommand.Execute(selectedItem.RowType);
            }
            finally
            {
                this.SelectedItem = null;
            }
        }

        private static int? ToPlatform(RowDescriptor rowType)
        {
            if (RowTypeIconMappings.TryGetValue(rowType, out var image))
            {
                return image;
            }

            return null;
        }
    }
}
