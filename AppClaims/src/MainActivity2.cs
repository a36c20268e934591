/*
 * Hosts the app layout after initializing the MAUI platform helpers. On a first launch whose
 * intent carries the detail view extra, it opens the requested fragment in the host container. The
 * back key always closes the activity.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Bravavel.Mobile.MyBravavel.Droid.Helpers;

namespace App.Claims
{
    public class MainActivity2 : KeyboardAwareActivity2
    {
        public MainActivity2()
        {
        }

        public MainActivity2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc />
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.AppHost);

            var intent = Intent;

            // Only a fresh start opens the detail view; after recreation the fragment manager
            // restores the fragments already shown.
            if (savedInstanceState == null && intent?.Extras?.ContainsKey(AppKeys.NavigationDetailView) == true)
            {
                this.ShowDetailView(this.Intent);
            }
        }

        public override void OnBackPressed()
        {
            // Finishing directly skips the fragment back stack, so back never pops a fragment
            // here.
            this.Finish();
        }

        private void ShowDetailView(Intent intent)
        {
            if (intent == null)
            {
                return;
            }

            this.Intent = intent;

            // Only the TabPolicyMain action opens a fragment; any other value leaves the layout
            // unchanged.
            if (intent.GetStringExtra(AppKeys.UserClickedActionKey) == AppKeys.TabPolicyMain)
            {
                this.SetFragment(new ManageContactsFragment(), true);
            }
        }

        private void SetFragment(AndroidX.Fragment.App.Fragment fragment, bool animate)
        {
            // The type name is used as the tag, so each fragment class has one tag.
            var fragmentTag = fragment.GetType().Name;

            if (animate)
            {
                this.SupportFragmentManager.BeginTransaction()
                    .SetCustomAnimations(2130771998, 2130772000, 2130771997, 2130772001)
                    .Replace(Resource.Id.host_layout, fragment, fragmentTag)
                    .AddToBackStack(null)
                    .Commit();
            }
            else
            {
                this.SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.host_layout, fragment, fragmentTag)
                    .AddToBackStack(null)
                    .Commit();
            }

            // Runs the commit at once, so the new fragment is in place when this method returns.
            this.SupportFragmentManager.ExecutePendingTransactions();
        }
    }
}
