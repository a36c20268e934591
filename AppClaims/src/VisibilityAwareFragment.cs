/*
 * Base fragment that turns resume, pause and menu-visibility changes into OnFragmentAppeared and
 * OnFragmentDisappeared calls, and appearing tracks the screen by default. Resume and pause raise
 * these only when the first visible fragment in the fragment manager has this fragment's type.
 * Menu-visibility changes raise them whenever the fragment is resumed. Permission results go to
 * the MAUI platform helper before the base handler.
 */
using Android.Content.PM;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using BaseFragment = AndroidX.Fragment.App.Fragment;

namespace App.Claims
{
    public abstract class VisibilityAwareFragment : TrackedBase
    {
        /// <summary>
        /// True from OnResume to OnPause; menu-visibility changes outside that span are ignored.
        /// </summary>
        private bool isResumed = false;
        protected VisibilityAwareFragment()
        {
        }
        protected VisibilityAwareFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
        public override void OnResume()
        {
            base.OnResume();
            isResumed = true;
            if (IsCurrentlyVisibleFragment())
            {
                OnFragmentAppeared();
            }
        }
        public override void OnPause()
        {
            // Disappearance is reported while still marked resumed and before the base pause.
            if (IsCurrentlyVisibleFragment())
            {
                OnFragmentDisappeared();
            }
            isResumed = false;
            base.OnPause();
        }
        public override void SetMenuVisibility(bool menuVisible)
        {
            base.SetMenuVisibility(menuVisible);
            if (isResumed is false)
            {
                return;
            }
            if (menuVisible)
            {
                OnFragmentAppeared();
            }
            else
            {
                OnFragmentDisappeared();
            }
        }
        protected virtual void OnFragmentAppeared()
        {
            TrackScreen();
        }
        protected virtual void OnFragmentDisappeared()
        {
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
                                                       Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        private bool IsCurrentlyVisibleFragment()
        {
            // Takes the first non-null visible fragment in list order and matches it by runtime
            // type, so another instance of the same class counts as this one. Returns false when
            // there is no fragment manager, no list, or no visible fragment.
            AndroidX.Fragment.App.Fragment visibleFragment = null;
            IList<AndroidX.Fragment.App.Fragment> fragmentList = FragmentManager?.Fragments;
            if (fragmentList is not null)
            {
                foreach (var fragment in fragmentList)
                {
                    if (fragment is not null)
                    {
                        if (fragment.IsVisible)
                        {
                            visibleFragment = fragment;
                            break;
                        }
                    }
                }
            }
            if (visibleFragment is null)
            {
                return false;
            }
            return GetType() == visibleFragment.GetType();
        }
    }
}
