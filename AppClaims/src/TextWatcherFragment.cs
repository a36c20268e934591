/*
 * Connects fragment text fields to the host activity's key tracking. While the fragment is
 * started, each TextView in its view tree gets the activity as text watcher and editor action
 * listener, provided the activity implements both interfaces. OnStart hooks the tree and OnStop
 * unhooks it, so the two must stay paired. Subclasses free their view references through
 * ReleaseAndroidReferences when the view is destroyed, and the managed wrapper is disposed after
 * OnDestroy.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace App.Claims
{
    /// <summary>
    /// Base <see cref="Fragment"/> that wires its text fields to the hosting activity's text and editor action listeners.
    /// </summary>
    public abstract class TextWatcherFragment : Fragment
    {
        protected TextWatcherFragment()
        {
        }

        protected TextWatcherFragment(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps the fragment instance across configuration changes, so only its view is
            // rebuilt.
            this.RetainInstance = true;
        }

        /// <inheritdoc/>
        public override void OnDestroyView()
        {
            // Subclass view references are released before the base class tears the view down.
            this.ReleaseAndroidReferences();

            base.OnDestroyView();
        }

        /// <inheritdoc/>
        public override void OnDestroy()
        {
            base.OnDestroy();

            // Disposes the managed wrapper only after the base class has finished its destroy
            // work.
            this.Dispose();
        }

        /// <inheritdoc/>
        public override void OnStart()
        {
            base.OnStart();

            // Either cast yields null if the activity lacks that interface, and
            // HookUpEditorActions then returns without hooking anything.
            this.HookUpEditorActions(this.View, this.Activity as Android.Text.ITextWatcher, this.Activity as Android.Widget.TextView.IOnEditorActionListener);
        }

        /// <inheritdoc/>
        public override void OnStop()
        {
            // A TextView keeps a list of text watchers, so removing the watcher here stops each
            // restart from adding another copy.
            this.UnHookUpEditorActions(this.View, this.Activity as Android.Text.ITextWatcher);

            base.OnStop();
        }

        /// <summary>
        /// Release all the Android reference resources.
        /// </summary>
        protected virtual void ReleaseAndroidReferences()
        {
        }

        /// <summary>
        /// Same depth-first walk as the activity's: it hooks each TextView, recurses into groups
        /// and skips other views.
        /// </summary>
        private void HookUpEditorActions(Android.Views.View rootView, Android.Text.ITextWatcher textWatcher, TextView.IOnEditorActionListener listener)
        {
            if (rootView is null || textWatcher is null || listener is null)
            {
                return;
            }

            if (rootView is TextView rootTextFieldView)
            {
                rootTextFieldView.AddTextChangedListener(textWatcher);
                rootTextFieldView.SetOnEditorActionListener(listener);

                return;
            }

            if (rootView is ViewGroup viewGroup)
            {
                for (int i = 0; i < viewGroup.ChildCount; ++i)
                {
                    Android.Views.View child = viewGroup.GetChildAt(i);

                    this.HookUpEditorActions(child, textWatcher, listener);
                }
            }
        }

        private void UnHookUpEditorActions(Android.Views.View rootView, Android.Text.ITextWatcher textWatcher)
        {
            if (rootView is null || textWatcher is null)
            {
                return;
            }

            if (rootView is TextView rootTextFieldView)
            {
                rootTextFieldView.RemoveTextChangedListener(textWatcher);
                // A TextView has one editor action listener slot, so it is cleared outright rather
                // than matched against the activity.
                rootTextFieldView.SetOnEditorActionListener(null);

                return;
            }

            if (rootView is ViewGroup viewGroup)
            {
                for (int i = 0; i < viewGroup.ChildCount; ++i)
                {
                    Android.Views.View child = viewGroup.GetChildAt(i);

                    this.UnHookUpEditorActions(child, textWatcher);
                }
            }
        }
    }
}
