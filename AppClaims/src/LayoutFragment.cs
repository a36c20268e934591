namespace App.Claims;

/// <summary>
/// Fragment that shows an empty layout.
/// </summary>
public class LayoutFragment : AndroidX.Fragment.App.Fragment
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LayoutFragment"/> class.
    /// </summary>
    public LayoutFragment()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LayoutFragment"/> class.
    /// </summary>
    /// <param name="javaReference">The Java reference.</param>
    /// <param name="transfer">The handle ownership.</param>
    public LayoutFragment(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
     : base(javaReference, transfer)
    {
    }

    /// <inheritdoc/>
    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
        // The view is inflated without attaching it to the container; the fragment manager adds it
        // to the container itself.
        return inflater.Inflate(Bravavel.Mobile.MyBravavel.Droid.Resource.Layout.fragment_empty, container, false);
    }

    /// <inheritdoc/>
    public override void OnResume()
    {
        base.OnResume();
        // Requests a fresh layout pass each time the fragment returns to the foreground.
        this.View.RequestLayout();
    }
}
