/*
 * Adapts grouped redirect sections into a RecyclerView with section headers and rows.
 * GetItemViewType marks default-type sections with a separate view type, and
 * CreateSectionViewHolder picks between two header layouts by that marker. BindSectionViewHolder
 * fills a header's separator, title and icon, and BindRowViewHolder sets only the row title. One
 * inflater, made in the constructor, serves every holder and is released in Dispose.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    public class SectionsAdapter : GroupedAdapter<RedirectSection, RedirectItem>
    {
        /// <summary>
        /// Returned for sections whose SectionType is the default value, and compared against in
        /// CreateSectionViewHolder to choose the ManageCoverHeader layout.
        /// </summary>
        private const int HeaderViewType = -1999;

        /// <summary>
        /// Maps a section's Icon step to a drawable resource; Start maps to -1, which
        /// BindSectionViewHolder skips because it only applies positive ids.
        /// </summary>
        private static readonly Dictionary<FormStep, int> IconsMap = new Dictionary<FormStep, int>()
        {
            { FormStep.Start, -1 },
            { FormStep.Verify, Resource.Drawable.ic_account },
            { FormStep.Close, Resource.Drawable.ic_payment },
            { FormStep.Submit, Resource.Drawable.ic_coverestimates },
            { FormStep.Confirm, Resource.Drawable.ic_cover },
            { FormStep.Complete, Resource.Drawable.ic_gift },
        };

        private LayoutInflater layoutInflater;

        public SectionsAdapter(Context context)
        {
            layoutInflater = LayoutInflater.From(context);
        }

        /// <summary>
        /// Setting SelectedItem to null clears any highlighted row; SectionsFragment calls this
        /// after every selection change.
        /// </summary>
        public void ClearSelection()
        {
            SelectedItem = null;
        }

        public override int GetItemViewType(int position)
        {
            RedirectSection section = GetSectionForPosition(position);
            // Any other section type falls back to the base adapter's view type, which then
            // selects the ManageCoverSectionHeader layout.
            return section.SectionType == default ? HeaderViewType : base.GetItemViewType(position);
        }

        protected override ChoiceViewHolder CreateSectionViewHolder(ViewGroup parent, int viewType)
        {
            return new ChoiceViewHolder(
                layoutInflater.Inflate(viewType == HeaderViewType ? Resource.Layout.ManageCoverHeader : Resource.Layout.ManageCoverSectionHeader, parent, false));
        }

        /// <summary>
        /// viewType is ignored here, so every row uses the same ManageCoverRow layout.
        /// </summary>
        protected override ChoiceViewHolder CreateRowViewHolder(ViewGroup parent, int viewType)
        {
            return new ChoiceViewHolder(layoutInflater.Inflate(Resource.Layout.ManageCoverRow, parent, false));
        }

        protected override void BindSectionViewHolder(ChoiceViewHolder holder, RedirectSection drawerGroup, int groupIndex)
        {
            var groupTextView = holder.FindView<TextView>(Resource.Id.manage_cover_section_title);
            var groupImageView = holder.FindView<ImageView>(Resource.Id.manage_cover_section_icon);
            var activeGroupIndicatorView = holder.FindView<View>(Resource.Id.section_separator);

            // The layouts may lack some of these views, so each is null-checked before use.
            if (activeGroupIndicatorView is not null)
            {
                // Only the first group, at index 0, shows the separator; every other group hides
                // it and takes no space.
                activeGroupIndicatorView.Visibility = groupIndex == 0 ? ViewStates.Visible : ViewStates.Gone;
            }

            if (groupTextView is not null)
            {
                groupTextView.Text = drawerGroup.Title;
            }

            // An icon step with no map entry stops binding here, and the image view is left as it
            // was.
            if (!IconsMap.ContainsKey(drawerGroup.Icon))
            {
                return;
            }

            var drawableResource = IconsMap[drawerGroup.Icon];

            if (groupImageView is not null && drawableResource > 0)
            {
                groupImageView.SetImageResource(drawableResource);
            }
        }

        protected override void BindRowViewHolder(ChoiceViewHolder holder, RedirectSection section, RedirectItem row, int groupIndex, int childIndex)
        {
            holder.FindView<TextView>(Resource.Id.manage_cover_link).Text = row.Title;
        }

        /// <summary>
        /// The inflater is disposed and nulled before the base cleanup, so a repeated Dispose call
        /// skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (layoutInflater != null)
            {
                layoutInflater.Dispose();
                layoutInflater = null;
            }

            base.Dispose(disposing);
        }
    }
}
