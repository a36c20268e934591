/*
 * Shows only the questions whose IsVisible is true in a RecyclerView, picking one of three view
 * holders for each question by its Type. ItemCount, GetItemViewType and OnBindViewHolder each
 * filter internalList again on every call, so a position always indexes the current visible subset
 * rather than the full list. GetItemViewType maps the type to 0, 1 or 2, and OnCreateViewHolder
 * builds the matching holder inside a margined RelativeLayout. OnBindViewHolder then hands the
 * question to that holder. The radio and list holders receive OnBindAction, which refreshes the
 * whole list so that visibility changes they cause are filtered in or out.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Content;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.RecyclerView.Widget;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using GoogleMaterial = Google.Android.Material.TextField;

    /// <summary>
    /// Represents a <see cref="ClaimQuestionAdapter"/> class.
    /// </summary>
    public class ClaimQuestionAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Represents the question items.
        /// </summary>
        private readonly IList<Question> internalList;

        /// <summary>
        /// Represents a recycler view.
        /// </summary>
        private RecyclerView recyclerView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimQuestionAdapter"/> class.
        /// </summary>
        /// <param name="questions">The <see cref="IList{Question}"/> questions.</param>
        /// <param name="recyclerView">The <see cref="RecyclerView"/> model.</param>
        public ClaimQuestionAdapter(IList<Question> questions, RecyclerView recyclerView)
        {
            // The list is held by reference, so changes the caller makes to it, including
            // IsVisible flags, show up at the next count or bind.
            this.internalList = questions;
            this.recyclerView = recyclerView;
        }

        /// <inheritdoc/>
        public override int ItemCount => this.internalList?.Where(x => x.IsVisible).Count() ?? 0;

        /// <inheritdoc/>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder == null)
            {
                return;
            }

            // The position is relative to the visible questions. For example, with visibility
            // [true, false, true], ItemCount is 2 and position 1 resolves to the third question.
            var item = this.internalList.Where(x => x.IsVisible).ToList()[position];

            if (item == null)
            {
                return;
            }

            // The holder was created from GetItemViewType for the same position, so each cast
            // matches its case. A question type outside these three cases gets a text holder that
            // is left unbound.
            switch (item.Type)
            {
                case GenericClaimQuestionType.String:
                    HandleStringViewHolder(holder as TextQuestionViewHolder, item);
                    break;
                case GenericClaimQuestionType.Bool:
                    HandleBoolViewHolder(holder as QuestionViewHolder, item);
                    break;
                case GenericClaimQuestionType.List:
                    HandleListViewHolder(holder as SurveyOptionViewHolder, item);
                    break;
                default:
                    break;
            }
        }

        /// <inheritdoc/>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case 0:
                    // Each holder gets the context from parent, or null when parent is null. The
                    // container object is kept on the holder so that binding can later set its
                    // Question.
                    var stringContainer = new TextInputQuestionView(parent != null ? parent.Context : null);
                    return new TextQuestionViewHolder(CreateContainerView(stringContainer.BuildTextInputLayout(), parent != null ? parent.Context : null), stringContainer);
                case 1:
                    // The radio view is given OnBindAction so that a selection can make the
                    // adapter refilter and redraw every row.
                    var bookContainer = new RadioQuestionView(parent != null ? parent.Context : null, this.OnBindAction);
                    return new QuestionViewHolder(CreateContainerView(bookContainer.BuildLayout(), parent != null ? parent.Context : null), bookContainer);
                case 2:
                    var listContainer = new TextQuestionView(parent != null ? parent.Context : null);
                    // The list holder, rather than its view, receives OnBindAction here.
                    return new SurveyOptionViewHolder(CreateContainerView(listContainer.BuildTextQuestionLayout(), parent != null ? parent.Context : null), listContainer, this.OnBindAction);
                default:
                    return default;
            }
        }

        /// <inheritdoc/>
        public override int GetItemViewType(int position)
        {
            var visibleQuestions = this.internalList.Where(x => x.IsVisible).ToList();

            // These numbers must agree with the cases in OnCreateViewHolder. An unrecognised type
            // falls back to 0, the text input holder.
            switch (visibleQuestions[position].Type)
            {
                case GenericClaimQuestionType.String:
                    return 0;
                case GenericClaimQuestionType.Bool:
                    return 1;
                case GenericClaimQuestionType.List:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The adapter disposes the RecyclerView it was given. That view must not be used
            // through this adapter after disposal.
            this.recyclerView?.Dispose();
            this.recyclerView = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the text question viewholder.
        /// </summary>
        /// <param name="holder">The <see cref="TextQuestionViewHolder"/> view holder.</param>
        /// <param name="item">The <see cref="Question"/> item.</param>
        private static void HandleStringViewHolder(TextQuestionViewHolder holder, Question item)
        {
            if (holder == null)
            {
                return;
            }

            // The question is set on the holder's container view before Bind, so the view and the
            // holder refer to the same item.
            holder.Layout.Question = item;

            holder.Bind(item);
        }

        /// <summary>
        /// Handles the choice question viewholder.
        /// </summary>
        /// <param name="holder">The <see cref="QuestionViewHolder"/> view holder.</param>
        /// <param name="item">The <see cref="Question"/> item.</param>
        private static void HandleBoolViewHolder(QuestionViewHolder holder, Question item)
        {
            if (holder == null)
            {
                return;
            }

            holder.Styles.Question = item;

            holder.Bind(item);
        }

        /// <summary>
        /// Handles the list question viewholder.
        /// </summary>
        /// <param name="holder">The <see cref="SurveyOptionViewHolder"/> view holder.</param>
        /// <param name="item">The <see cref="Question"/> item.</param>
        private static void HandleListViewHolder(SurveyOptionViewHolder holder, Question item)
        {
            if (holder == null)
            {
                return;
            }

            holder.Ids.Question = item;

            holder.Bind(item);
        }

        /// <summary>
        /// Creates a relative layout for the given container view.
        /// </summary>
        /// <param name="view">The <see cref="View"/> view.</param>
        /// <param name="context">The <see cref="Context"/> context.</param>
        /// <returns>Returns a <see cref="RelativeLayout"/> view.</returns>
        private static RelativeLayout CreateContainerView(View view, Context context)
        {
            var container = new RelativeLayout(context)
            {
                LayoutParameters = new RelativeLayout.LayoutParams(
                      ViewGroup.LayoutParams.MatchParent,
                      ViewGroup.LayoutParams.WrapContent),
            };

            // Margins are in pixels: 50 on the left, top and right, and none at the bottom, so
            // stacked questions are separated only by their top margin.
            var layoutParams = new LinearLayout.LayoutParams(
                      ViewGroup.LayoutParams.MatchParent,
                      ViewGroup.LayoutParams.WrapContent);

            layoutParams.SetMargins(50, 50, 50, 0);

            container.AddView(view, layoutParams);

            return container;
        }

        /// <summary>
        /// Bind action for click.
        /// </summary>
        private void OnBindAction()
        {
            // RecyclerView does not accept data change notifications while it computes a layout,
            // so a change raised during a bind is skipped here and not rescheduled.
            if (!this.recyclerView.IsComputingLayout)
            {
                this.NotifyDataSetChanged();
            }
        }
    }
}
