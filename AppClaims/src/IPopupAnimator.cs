/*
 * Builds ObjectAnimators that pop a view up or out; Popout also takes a listener.
 */
namespace App.Claims
{
    public interface IPopupAnimator
    {
        Android.Animation.ObjectAnimator Popup(Android.Views.View view, long duration);
        Android.Animation.ObjectAnimator Popout(Android.Views.View view, long duration, ActionAnimatorListener listener);
    }
}
