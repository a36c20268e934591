/*
 * Adapts an ExtrasViewModel for a RecyclerView, and when a ChoiceViewHolder is disposed it clears
 * that holder's Item after the base cleanup runs.
 */
using Android.Runtime;
using AndroidX.RecyclerView.Widget;

namespace App.Claims;

public class ItemAdapter : BenefitsAdapter<ExtrasViewModel>
{
  public ItemAdapter(ExtrasViewModel viewModel)
      : base(viewModel)
  {
  }

  public ItemAdapter(nint handle, JniHandleOwnership transfer)
      : base(handle, transfer)
  {
  }

  protected override void OnViewHolderDisposing(RecyclerView.ViewHolder holder)
  {
    base.OnViewHolderDisposing(holder);

    if (holder is not ChoiceViewHolder choiceHolder)
    {
      return;
    }

    // Drops the disposed holder's reference to its bound item; other holder types returned above.
    choiceHolder.Item = null;
  }
}
