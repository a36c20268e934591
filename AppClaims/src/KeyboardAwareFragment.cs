/*
 * Hooks each TextView in the fragment's view to the host activity between OnStart and OnStop, but
 * only when that activity implements both ITextWatcher and TextView.IOnEditorActionListener, so
 * edits inside the fragment reach the activity's listeners. OnStop walks the same tree to remove
 * that watcher and clear each editor-action listener. The instance is retained across activity
 * recreation. OnDestroyView runs the overridable ReleaseAndroidReferences hook before the base
 * teardown, and OnDestroy disposes the fragment after the base call.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Java.Interop;

namespace App.Claims
{
    /// <summary>
    /// Base Fragment
    /// </summary>
    public abstract class KeyboardAwareFragment : AndroidX.Fragment.App.Fragment
    {
        protected KeyboardAwareFragment()
        {
        }

        protected KeyboardAwareFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Called when [create].
        /// </summary>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The same fragment object and its fields survive an activity recreation such as
            // rotation, while its view is still destroyed and rebuilt.
            RetainInstance = true;
        }

        /// <inheritdoc/>
        public override void OnDestroyView()
        {
            // Subclasses drop their view references here while the view still exists, before the
            // base tears it down.
            this.ReleaseAndroidReferences();
            base.OnDestroyView();
        }

        /// <summary>
        /// Called when [destroy].
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // Disposing comes after base.OnDestroy so the platform finishes its destroy work
            // first; no member of this fragment is used afterwards.
            this.Dispose();
        }

        /// <summary>
        /// Called when [start].
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            // The host is cast to each interface separately; if either cast gives null, the walk
            // returns at once and nothing is hooked.
            PrepareSecurityViews(
              view: this.View,
              textWatcher: this.Activity as ITextWatcher,
              editorActionListener: this.Activity as TextView.IOnEditorActionListener);
        }

        /// <summary>
        /// Called when [stop].
        /// </summary>
        public override void OnStop()
        {
            // Only the watcher cast is needed for removal, since editor-action listeners are
            // cleared by setting null rather than by identity.
            ReleaseSecurityViewsReferences(
              view: this.View,
              watcher: this.Activity as ITextWatcher);
            base.OnStop();
        }

        protected virtual void ReleaseAndroidReferences()
        {
        }

        private void PrepareSecurityViews(View view, ITextWatcher textWatcher, TextView.IOnEditorActionListener editorActionListener)
        {
            // All three values are required; a missing listener makes the whole walk a no-op
            // rather than a partial hook-up.
            if (view == null || textWatcher == null || editorActionListener == null)
            {
                return;
            }

            if (view is TextView editText)
            {
                editText.AddTextChangedListener(textWatcher);
                editText.SetOnEditorActionListener(editorActionListener);
                return;
            }

            if (view is not ViewGroup viewGroup)
            {
                return;
            }

            for (var i = 0; i < viewGroup.ChildCount; i++)
            {
                var childView = viewGroup.GetChildAt(i);
                this.PrepareSecurityViews(childView, textWatcher, editorActionListener);
            }
        }

        private void ReleaseSecurityViewsReferences(View view, ITextWatcher watcher)
        {
            if ((view == null) || watcher == null)
            {
                return;
            }

            if (view is TextView editText)
            {
                editText.RemoveTextChangedListener(watcher);
                // Setting null clears whatever editor-action listener the field has, not only the
                // one the activity supplied.
                editText.SetOnEditorActionListener(null);
                return;
            }

            if (view is not ViewGroup viewGroup)
            {
                return;
            }

            for (var i = 0; i < viewGroup.ChildCount; i++)
            {
                var childView = viewGroup.GetChildAt(i);
                this.ReleaseSecurityViewsReferences(childView, watcher);
            }
        }
    }
}
