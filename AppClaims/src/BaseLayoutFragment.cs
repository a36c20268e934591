/*
 * Inflates the layout whose resource id a subclass returns from LayoutId, then passes the new view
 * and the saved state to the overridable UpdateView hook before handing the view back to the
 * fragment manager.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// Fragment that inflates the layout given by <see cref="LayoutId"/>.
    /// </summary>
    public abstract class BaseLayoutFragment : AndroidX.Fragment.App.Fragment
    {
        protected BaseLayoutFragment()
        {
        }

        protected BaseLayoutFragment(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected abstract int LayoutId { get; }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(LayoutId, container, false);
            UpdateView(view, savedInstanceState);
            return view;
        }

        /// <summary>
        /// Does nothing by default; subclasses fill in the view here, and savedInstanceState is
        /// null on first creation.
        /// </summary>
        protected virtual void UpdateView(View view, Bundle savedInstanceState)
        {
        }
    }
}
