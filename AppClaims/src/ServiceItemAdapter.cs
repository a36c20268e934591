namespace App.Claims;

/// <summary>
/// WebLinks adapter class
/// </summary>
public class ServiceItemAdapter : BenefitsAdapter<ExtrasIntermediateViewModel>
{
    /// <summary>
    /// View type this adapter inflates itself; any other value is handed to the base adapter.
    /// </summary>
    private const int WebLinkViewType = 1;

    /// <summary>
    /// Initialises a new instance of <see cref="ServiceItemAdapter"/>.
    /// </summary>
    /// <param name="viewModel"></param>
    public ServiceItemAdapter(ExtrasIntermediateViewModel viewModel) : base(viewModel)
    {
    }

    /// <summary>
    /// Initialises a new instance of <see cref="ServiceItemAdapter"/>.
    /// </summary>
    /// <param name="handle">Pointer to java Object.</param>
    /// <param name="transfer">Type which transfer java Object.</param>
    public ServiceItemAdapter(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    /// <summary>
    /// Only the web link row type is built here, so rows the base adapter already knows keep their
    /// own layout and holder.
    /// </summary>
    protected override ChoiceViewHolder OnCreateItemViewHolder(Android.Views.ViewGroup parent, int viewType)
    {
        if (viewType == WebLinkViewType)
        {
            Android.Views.LayoutInflater? layoutInflater = Android.Views.LayoutInflater.From(parent.Context);
            // Inflated with attachToRoot false because the RecyclerView attaches the row itself;
            // the parent is still passed so the row's layout params apply.
            Android.Views.View? itemView = layoutInflater?.Inflate(Resource.Layout.weblink_item, parent, false);

            return new ChoiceViewHolder(itemView);
        }

        return base.OnCreateItemViewHolder(parent, viewType);
    }
}
