/*
 * Shows a questionnaire's questions in a RecyclerView and, after a certain field validates, sends
 * accessibility focus to the first visible question that has an error message. OnCreateView
 * inflates the page, finds the list and sets the view model's page index to 0. OnActivityCreated
 * then attaches a vertical layout manager and a QuestionAdapter over ViewModel.Questions, so the
 * adapter exists only after that call. Dispose releases the list and the adapter before the base
 * class.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    public class QuestionListFragment : FormStepFragment<Questionnaire>
    {
        private RecyclerView recyclerView;
        private QuestionAdapter adapter;

        public QuestionListFragment()
        {
        }

        public QuestionListFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            var view = inflater.Inflate(Resource.Layout.supplementary_information_page, null);

            this.recyclerView = view?.FindViewById<RecyclerView>(Resource.Id.SupplementaryInformationPageRecyclerView);
            this.ViewModel.SetPageIndex(0);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // OnActivityCreated runs after OnCreateView, so recyclerView has already been looked
            // up here.
            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this.Context));
            this.adapter = new QuestionAdapter(this.ViewModel.Questions, this.recyclerView);
            this.recyclerView.SetAdapter(this.adapter);
        }

        protected override void OnFieldValidated(
            string fieldId,
            string fieldValue,
            bool validationValue,
            ref bool lockScroll)
        {
            // Every validation refreshes all rows, since a result can change any question's error
            // text or visibility. The null check covers callbacks that arrive before the adapter
            // exists.
            this.adapter?.NotifyDataSetChanged();

            // Only this one field id leads on to the announcement below. Other fields stop after
            // the refresh.
            if (fieldId != StringTable3.Get(736))
            {
                return;
            }

            var whyField = this.ViewModel.Questions.FirstOrDefault(q => q.ErrorMessage != null && q.IsVisible);
            if (whyField == null)
            {
                return;
            }

            // The position is counted among visible questions only. For example, if questions 0
            // and 2 are hidden and question 3 is the first visible one with an error, fieldIndex
            // is 1.
            int fieldIndex = this.ViewModel.Questions.Where(q => q.IsVisible).ToList().IndexOf(whyField);
            var viewHolder = this.recyclerView.FindViewHolderForLayoutPosition(fieldIndex);

            // A null holder means the row is not laid out yet. This call only scrolls and
            // announces nothing.
            if (viewHolder == null)
            {
                // Need to scroll first
                this.recyclerView.SmoothScrollToPosition(fieldIndex);
                return;
            }

            // Only holders that implement IErrorViewProvider expose a view whose error can be
            // announced.
            if (!(viewHolder is IErrorViewProvider errorViewProvider))
            {
                return;
            }

            var errorView = errorViewProvider.GetErrorView();
            // The content description is set before the focus event is sent, so the error is what
            // is read.
            errorView.ContentDescription = whyField.ErrorMessage + StringTable3.Get(766) + whyField.QuestionText;
            errorView.SendAccessibilityEvent(EventTypes.ViewFocused);
        }

        protected override void Dispose(bool disposing)
        {
            this.recyclerView?.Dispose();
            this.recyclerView = null;

            this.adapter?.Dispose();
            this.adapter = null;

            base.Dispose(disposing);
        }
    }
}
