/*
 * Turns cover data from the view model into the fragment's visible layout. It chooses between one
 * combined cover panel and separate hospital and extras panels, sets their titles and bar-style
 * level indicators, and builds a two-column list of covered members. CoverFlagsChanged chooses the
 * layout: it counts covers with GetCoverCount, then calls UpdateCoverTitle and either
 * ShowSingleCover or ShowSeparateCovers. ViewDigitalCardMemberList rebuilds the member labels and
 * passes them to ConstrainCoveredMemberList, which places them with a ConstraintSet and the two
 * AdjustLayout helpers. The remaining methods are binding converters that turn dates, amounts and
 * discounts into text or visibility.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;

namespace App.Claims
{
    public partial class ViewCoverFragment2
    {
        /// <summary>
        /// Both conditions must hold for the row to show: ShowAgeBasedDiscount must be true and the
        /// discount must be above zero. For example, null gives Gone, 0 gives Gone, and 5.0 gives
        /// Visible only while the flag is set.
        /// </summary>
        private ViewStates ConvertAgeBasedDiscountToReverseViewStates(double? item)
        {
            if (!this.ViewModel.ShowAgeBasedDiscount || !(item.HasValue && item.GetValueOrDefault() > 0))
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// A null extras cover yields 0, so the bar view gets index 0 instead of a rank.
        /// </summary>
        private int GetExtrasId(ExtraPaidBackRecord extrasCover)
        {
            if (extrasCover == null)
            {
                return 0;
            }

            return CoverLevelExtensions.GetCoverRank(extrasCover);
        }

        /// <summary>
        /// The rank depends on whether the user is an OSHC or OVC user, which is the same flag that
        /// picks three bars instead of four elsewhere. A null cover yields 0.
        /// </summary>
        private int GetHospitalId(MembershipDetails hospitalCover)
        {
            if (hospitalCover == null)
            {
                return 0;
            }

            return CoverLevelExtensions.MembershipRank(hospitalCover, this.ViewModel.IsOshcUser || this.ViewModel.IsOvcUser);
        }

        /// <summary>
        /// Runs whenever HospitalCover, ExtrasCover or IsPackagedProduct changes. A packaged
        /// product always shows separate panels, even with one cover. A count of 1 collapses to the
        /// single panel. Counts of 0 and 2 both reach the last branch, which sets the hospital bar
        /// count and shows separate panels without touching the title.
        /// </summary>
        private void CoverFlagsChanged()
        {
            int coverCount = GetCoverCount();

            if (this.ViewModel.IsPackagedProduct)
            {
                UpdateCoverTitle(coverCount);
                ShowSeparateCovers();
                return;
            }

            if (coverCount == 1)
            {
                UpdateCoverTitle(coverCount);
                ShowSingleCover();
                return;
            }

            bool isOshcOrOvcUser = this.ViewModel.IsOshcUser || this.ViewModel.IsOvcUser;
            this.hospitalCoverLevel.BarCount = isOshcOrOvcUser ? 3 : 4;
            ShowSeparateCovers();
        }

        /// <summary>
        /// Returns early once ReleaseAndroidReferences has set isDisposed or nulled the layout,
        /// because a late binding callback could otherwise touch disposed views.
        /// </summary>
        private void ViewDigitalCardMemberList()
        {
            if (this.digitalCardMemberLayout is null || this.isDisposed)
            {
                return;
            }

            // Clearing first means each call rebuilds the list from scratch, so repeated change
            // notifications do not stack duplicate labels.
            this.digitalCardMemberLayout.RemoveAllViews();

            if (this.ViewModel.DigitalCardMembersCovered != null)
            {
                var digitalCardMembers = this.ViewModel.DigitalCardMembersCovered.ToList();

                var marginInDp = Convert.ToInt32(Resources.GetDimension(2131166232));

                foreach (var digitalCardMember in digitalCardMembers)
                {
                    // The suffix is left-padded to two digits. For example, suffix 3 and name
                    // "Sam" give "03 - Sam", while suffix 12 stays "12".
                    var digitalCardMemberLabel = new TextView(new ContextThemeWrapper(Context, 2132017618), null, 0)
                    {
                        Id = Android.Views.View.GenerateViewId(),
                        Text = digitalCardMember.Suffix.ToString().PadLeft(2, '0') + " - " +
                                    digitalCardMember.Name,
                    };
                    digitalCardMemberLabel.SetTextColor(Color.Black);
                    // A width of 0 in a ConstraintLayout means the width follows the constraints,
                    // so each label's width is fixed later by the guideline connections in
                    // ConstrainCoveredMemberList.
                    ConstraintLayout.LayoutParams layoutParam = new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                    {
                        TopMargin = marginInDp,
                        MarginEnd = marginInDp
                    };
                    digitalCardMemberLabel.LayoutParameters = layoutParam;
                    digitalCardMemberLabel.Gravity = GravityFlags.Start;
                    this.digitalCardMemberLayout.AddView(digitalCardMemberLabel);
                }

                // Called only inside the non-null branch, because ConstrainCoveredMemberList reads
                // DigitalCardMembersCovered again without a null check.
                ConstrainCoveredMemberList();
            }
        }

        /// <summary>
        /// Splits the labels into two columns that are filled top to bottom. The first ceil(n/2)
        /// labels go in the left column and the rest in the right. The loop walks the layout's
        /// children by index, so it relies on ViewDigitalCardMemberList having added exactly one
        /// child per member, in list order.
        /// </summary>
        private void ConstrainCoveredMemberList()
        {
            var digitalCardMembers = this.ViewModel.DigitalCardMembersCovered.ToArray();
            var marginInDp = Convert.ToInt32(Resources.GetDimension(2131165887));
            // Float division keeps the half before rounding up. For example, 5 members give 2.5,
            // which rounds up to 3 rows, so indexes 0 to 2 go left and 3 to 4 go right. With 4
            // members, rows is 2 and each column gets two labels.
            var rows = (int)Math.Ceiling((double)(digitalCardMembers.Length / 2f));

            var constraintSet = new ConstraintSet();
            // Cloning starts from the layout's current constraints, so ApplyTo keeps the settings
            // the new calls do not override.
            constraintSet.Clone(this.digitalCardMemberLayout);

            const float midPoint = 0.5f;
            var guidelineId = Android.Views.View.GenerateViewId();

            // A vertical guideline at 50% of the width is the shared boundary between the two
            // columns: left labels end on it and right labels start on it.
            constraintSet.Create(guidelineId, ConstraintSet.Vertical);
            constraintSet.SetGuidelinePercent(guidelineId, midPoint);

            for (var index = 0; index < this.digitalCardMemberLayout.ChildCount; index++)
            {
                var memberView = this.digitalCardMemberLayout.GetChildAt(index);

                if (memberView != null)
                {
                    if (index >= rows)
                    {
                        AdjustLayoutForSecondColumn(constraintSet, memberView, index, guidelineId, marginInDp, rows);
                    }
                    else
                    {
                        AdjustLayoutForFirstColumn(constraintSet, memberView, index, guidelineId, marginInDp);
                    }
                }
            }

            constraintSet.ApplyTo(this.digitalCardMemberLayout);
        }

        /// <summary>
        /// Left-column labels span from the parent's start edge to the guideline. The first label
        /// (index 0) is tied to the top of the layout itself and returns early. Every later label
        /// is chained below the child just before it, with the margin.
        /// </summary>
        private void AdjustLayoutForFirstColumn(ConstraintSet constraintSet, View memberView, int index, int guidelineId, int marginInDp)
        {
            constraintSet.Connect(memberView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(memberView.Id, ConstraintSet.End, guidelineId, ConstraintSet.Start);

            if (index == 0)
            {
                constraintSet.Connect(this.digitalCardMemberLayout.Id, ConstraintSet.Top, memberView.Id, ConstraintSet.Top);
                return;
            }

            var topView = this.digitalCardMemberLayout.GetChildAt(index - 1);
            if (topView != null)
            {
                constraintSet.Connect(memberView.Id, ConstraintSet.Top, topView.Id, ConstraintSet.Bottom, marginInDp);
            }
        }

        /// <summary>
        /// Right-column labels span from the guideline to the parent's end edge, with the margin.
        /// Index equal to rows is the first right-column label and is tied to the layout top, like
        /// index 0 on the left. Later labels chain below index - 1, which is always another
        /// right-column label because index is greater than rows.
        /// </summary>
        private void AdjustLayoutForSecondColumn(ConstraintSet constraintSet, View memberView, int index, int guidelineId, int marginInDp, int rows)
        {
            constraintSet.Connect(memberView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, marginInDp);
            constraintSet.Connect(memberView.Id, ConstraintSet.Start, guidelineId, ConstraintSet.End);

            if (index == rows)
            {
                constraintSet.Connect(this.digitalCardMemberLayout.Id, ConstraintSet.Top, memberView.Id, ConstraintSet.Top);
                return;
            }

            var topView = this.digitalCardMemberLayout.GetChildAt(index - 1);
            if (topView != null)
            {
                constraintSet.Connect(memberView.Id, ConstraintSet.Top, topView.Id, ConstraintSet.Bottom, marginInDp);
            }
        }

        /// <summary>
        /// Only packaged products and a count of 1 change the title. For other counts the previous
        /// text is left as it was. With one cover, the title depends on whether that cover is
        /// hospital (it has a CoverLevel) or extras.
        /// </summary>
        private void UpdateCoverTitle(int coverCount)
        {
            if (this.ViewModel.IsPackagedProduct)
            {
                singleCoverTitle.Text = GetString(2131952494);
                return;
            }

            if (coverCount == 1)
            {
                singleCoverTitle.Text = this.ViewModel.HospitalCover?.CoverLevel != null
                    ? GetString(2131952662)
                    : GetString(2131952657);
            }
        }

        // Returns 0 without cover, 1 for hospital or extras only, 2 for both
        private int GetCoverCount()
        {
            // A hospital cover counts only when its CoverLevel is set, so a HospitalCover object
            // without a level is treated as no hospital cover.
            if (this.ViewModel.HospitalCover?.CoverLevel != null && this.ViewModel.ExtrasCover != null)
            {
                return 2;
            }

            return this.ViewModel.HospitalCover?.CoverLevel != null || this.ViewModel.ExtrasCover != null ? 1 : 0;
        }

        private void ShowSeparateCovers()
        {
            singleCover.Visibility = ViewStates.Gone;
            hospitalCover.Visibility = ViewStates.Visible;
            ancillaryCover.Visibility = ViewStates.Visible;
        }

        private void ShowSingleCover()
        {
            singleCover.Visibility = ViewStates.Visible;
            hospitalCover.Visibility = ViewStates.Gone;
            ancillaryCover.Visibility = ViewStates.Gone;

            // Four bars are shown only for a hospital cover held by a user who is neither OSHC nor
            // OVC. An extras-only cover, where the hospital level is null, always gets three bars.
            bool showThreeBars = this.ViewModel.IsOshcUser || this.ViewModel.HospitalCover?.CoverLevel == null || this.ViewModel.IsOvcUser;
            singleCoverLevel.BarCount = showThreeBars ? 3 : 4;
            // Uses the hospital rank when a hospital level exists, and otherwise the extras rank,
            // matching the cover that GetCoverCount counted.
            singleCoverLevel.ActiveBarIndex = this.ViewModel.HospitalCover?.CoverLevel != null
                ? GetHospitalId(this.ViewModel.HospitalCover)
                : GetExtrasId(this.ViewModel.ExtrasCover);
        }

        private string ConvertLastPaymentDateToString(DateTime? item)
        {
            if (!item.HasValue)
            {
                return string.Empty;
            }

            return this.dateTimeService.Value.FormatDate(item.Value, DateFormat2.Short);
        }

        private string ConvertCoverUntilDateToString(DateTime? item)
        {
            if (!item.HasValue)
            {
                return string.Empty;
            }

            return this.dateTimeService.Value.FormatDate(item.Value, DateFormat2.Short);
        }

        /// <summary>
        /// A non-empty amount is wrapped in asterisks and appended with a closing full stop. For
        /// example, "$12.50" gives the header text followed by " *$12.50*.". A null or empty amount
        /// returns the header text unchanged.
        /// </summary>
        private string ConvertFrequencyToAmountString(string amount)
        {
            if (!string.IsNullOrEmpty(amount))
            {
                return this.entitlementsheadertext + " *" + amount + "*.";
            }

            return this.entitlementsheadertext;
        }
    }
}
