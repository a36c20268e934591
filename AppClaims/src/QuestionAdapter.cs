/*
 * Shows the visible claim questions in a RecyclerView, with one view holder type per question
 * type. GetItemViewType maps String, Bool and List questions to view types 0, 1 and 2, and
 * OnCreateViewHolder builds the matching text, choice or list holder for each number.
 * OnBindViewHolder then casts the holder back and fills it. Every position is an index into the
 * questions filtered by IsVisible, so hidden questions take no rows. The choice and list views
 * report changes through OnQuestionChanged, which redraws the whole list so that questions whose
 * visibility changed appear or disappear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class QuestionAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// Holds the full question list, including hidden questions, and the adapter filters it
        /// again on each use.
        /// </summary>
        private readonly IList<ClaimQuestion> questions;
        private AndroidX.RecyclerView.Widget.RecyclerView recyclerView;

        public QuestionAdapter(IList<ClaimQuestion> questions, AndroidX.RecyclerView.Widget.RecyclerView recyclerView)
        {
            this.questions = questions;
            this.recyclerView = recyclerView;
        }

        public override int ItemCount
        {
            get
            {
                if (questions != null)
                {
                    // For example, five questions with two hidden give a count of 3, and a null
                    // list gives 0.
                    return questions.Count(item => item.IsVisible);
                }

                return 0;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder == null)
            {
                return;
            }

            // Positions count only visible questions: with [A visible, B hidden, C visible],
            // position 1 is C.
            ClaimQuestion question = questions.Where(item => item.IsVisible).ToList()[position];

            // Only the cast that matches the created holder's type succeeds, and the others are
            // null, which the Bind helpers ignore.
            QuestionViewHolder2 listHolder = holder as QuestionViewHolder2;
            QuestionViewHolder choiceHolder = holder as QuestionViewHolder;
            QuestionViewHolder3 textHolder = holder as QuestionViewHolder3;

            if (question == null)
            {
                return;
            }

            // A question whose Type is null or not one of the three handled values is left
            // unbound.
            if (question.Type is { } questionType)
            {
                switch (questionType)
                {
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimQuestionType.String:
                    BindTextQuestion(textHolder, question);
                    return;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimQuestionType.Bool:
                    BindChoiceQuestion(choiceHolder, question);
                    return;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimQuestionType.List:
                    BindListQuestion(listHolder, question);
                    return;
                }
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
            // These case numbers must match the values returned by GetItemViewType.
            case 0:
                TextAnswerView textView = new TextAnswerView(parent?.Context);
                return new QuestionViewHolder3(WrapWithMargins(textView.BuildView(), parent?.Context), textView);

            case 1:
                // Choice and list views receive OnQuestionChanged, and the text view does not, so
                // only they can trigger a redraw.
                ChoiceQuestionView choiceView = new ChoiceQuestionView(parent?.Context, OnQuestionChanged);

                return new QuestionViewHolder(
                    WrapWithMargins(choiceView.BuildLayout(), parent?.Context),
                    choiceView);

            case 2:
                QuestionHeaderView headerView = new QuestionHeaderView(parent?.Context);
                return new QuestionViewHolder2(WrapWithMargins(headerView.BuildView(), parent?.Context), headerView, OnQuestionChanged);

            // An unknown view type produces no holder.
            default:
                return null;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Starts at 0, so a question with a null or unmatched Type gets the text holder.
            int viewType = 0;
            if (questions.Where(item => item.IsVisible).ToList()[position].Type is
                Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimQuestionType
                questionType)
            {
                switch (questionType)
                {
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimQuestionType.String:
                    viewType = 0;
                    break;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimQuestionType.Bool:
                    viewType = 1;
                    break;
                case Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimQuestionType.List:
                    viewType = 2;
                    break;
                }
            }

            return viewType;
        }

        protected override void Dispose(bool disposing)
        {
            recyclerView?.Dispose();
            recyclerView = null;

            base.Dispose(disposing);
        }

        private static void BindTextQuestion(
            QuestionViewHolder3
            holder,
            ClaimQuestion
            question)
        {
            if (holder == null)
            {
                return;
            }

            // The text view is given the question before the holder reads it, so both refer to the
            // same object.
            holder.Binder.Question = question;
            holder.Bind(question);
        }

        private static void BindChoiceQuestion(
            QuestionViewHolder
            holder,
            ClaimQuestion
            question)
        {
            if (holder == null)
            {
                return;
            }

            holder.Styles.Question = question;
            holder.Bind(question);
        }

        private static void BindListQuestion(
            QuestionViewHolder2
            holder,
            ClaimQuestion
            question)
        {
            if (holder == null)
            {
                return;
            }

            holder.resourceIds.Question = question;
            holder.Bind(question);
        }

        private static Android.Widget.RelativeLayout WrapWithMargins(
            Android.Views.View content,
            Android.Content.Context context)
        {
            var container = new Android.Widget.RelativeLayout(context)
            {
                LayoutParameters = new Android.Widget.RelativeLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent,
                    Android.Views.ViewGroup.LayoutParams.WrapContent)
            };
            var contentParams = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent,
                Android.Views.ViewGroup.LayoutParams.WrapContent);
            // SetMargins takes pixels, so the content is inset by 50 pixels on the left, top and
            // right, with no bottom margin.
            contentParams.SetMargins(50, 50, 50, 0);
            container.AddView(content, contentParams);
            return container;
        }

        private void OnQuestionChanged()
        {
            // RecyclerView does not allow NotifyDataSetChanged while it is computing layout, so a
            // change reported during a layout pass produces no redraw.
            if (recyclerView.IsComputingLayout == false)
            {
                this.NotifyDataSetChanged();
            }
        }
    }
}
