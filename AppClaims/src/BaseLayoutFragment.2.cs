using Android.OS;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// A fragment that inflates the layout given by <see cref="LayoutId"/>.
    /// </summary>
    public abstract class BaseLayoutFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLayoutFragment"/> class.
        /// </summary>
        protected BaseLayoutFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseLayoutFragment"/> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        protected BaseLayoutFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets the layout resource to inflate.
        /// </summary>
        protected abstract int LayoutId { get; }

        /// <inheritdoc/>
        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // Inflated with attachToRoot false; the fragment manager attaches the view to the
            // container itself.
            var view = inflater.Inflate(LayoutId, container, false);
            // Subclasses receive the view here, before it is returned and before OnViewCreated
            // runs. The view may be null, so overrides must allow for that.
            UpdateView(view, savedInstanceState);
            return view;
        }

        /// <summary>
        /// Called after the layout has been inflated.
        /// </summary>
        /// <param name="view">The inflated view.</param>
        /// <param name="savedInstanceState">The saved state.</param>
        protected virtual void UpdateView(View? view, Bundle? savedInstanceState)
        {
        }
    }
}
