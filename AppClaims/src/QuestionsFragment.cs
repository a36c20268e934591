/*
 * Shows the current page's questions in a vertical RecyclerView and reacts to validation results.
 * After each validation the list is redrawn. When the Questions property was validated, the list
 * also scrolls to the first visible question with an error, and that error is announced to
 * accessibility services through the row's IErrorViewProvider.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.Snackbar;

namespace App.Claims
{
    public class QuestionsFragment : ViewModelFragment3<QuestionPage>
    {
        private RecyclerView _recyclerView;
        private ClaimQuestionAdapter _adapter;

        public QuestionsFragment()
        {
        }

        public QuestionsFragment(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater?.Inflate(Resource.Layout.fragment_lifestyle_questionnaire, null);
            _recyclerView = view?.FindViewById<RecyclerView>(Resource.Id.questionnaire_recycler_view);
            // Each time the view is created, the view model's page index is reset to 0.
            ViewModel.SetPageIndex(0);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Runs after OnCreateView, which must already have set _recyclerView before the
            // adapter is attached.
            _adapter = new ClaimQuestionAdapter(ViewModel.Questions, _recyclerView);
            _recyclerView.SetAdapter(_adapter);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Context));
        }

        protected override void OnFieldValidated(string propertyBeingValidated, string bindingContext, bool isValid, ref bool hasMoreValidation)
        {
            // Redrawn on every validation so rows show new error messages, even when the method
            // returns early below.
            _adapter?.NotifyDataSetChanged();
            if (propertyBeingValidated != nameof(ViewModel.Questions))
            {
                return;
            }

            var firstInValidQuestion = ViewModel.Questions?.FirstOrDefault(_ => _.ErrorMessage != null && _.IsVisible);
            if (firstInValidQuestion == null)
            {
                return;
            }

            // The scroll index counts only visible questions. With A hidden, B valid and C
            // invalid, C gets index 1.
            var visibleQuestion = ViewModel.Questions?.Where(_ => _.IsVisible).ToList();
            var index = visibleQuestion!.IndexOf(firstInValidQuestion);

            _recyclerView.SmoothScrollToPosition(index);
            // Returns null when the row is not laid out yet, such as a target still off screen
            // during the smooth scroll, and then nothing is announced.
            RecyclerView.ViewHolder errorViewHolder = _recyclerView.FindViewHolderForLayoutPosition(index);

            if (errorViewHolder == null)
            {
                return;
            }

            if (errorViewHolder is IErrorViewProvider holder)
            {
                var view = holder.GetErrorView();
                // The error is read first, then the question text, so the focus event below speaks
                // both.
                view.ContentDescription = firstInValidQuestion.ErrorMessage + " ," + firstInValidQuestion.QuestionText;
                view.SendAccessibilityEvent(EventTypes.ViewFocused);
            }
        }

        protected override void Dispose(bool disposing)
        {
            _recyclerView?.Dispose();
            _recyclerView = null;
            _adapter?.Dispose();
            _adapter = null;
            base.Dispose(disposing);
        }
    }
}
