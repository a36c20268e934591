/*
 * Error-state names over the radio group: SelectedId is CheckedId, ErrorLabel is EmptyStateView,
 * and SetErrorState shows or hides that empty-state view.
 */
using Android.Widget;

namespace App.Claims
{
    public partial class OptionRadioGroup
    {
        public int SelectedId
        {
            get => this.CheckedId;
            set => this.CheckedId = value;
        }

        public TextView ErrorLabel
        {
            get => this.EmptyStateView;
            set => this.EmptyStateView = value;
        }

        public void SetErrorState(bool isError) => this.SetEmptyStateVisible(isError);
    }
}
