/*
 * Base for form screens that show a ViewPager2 with a TabLayout, with the selected tab index kept
 * in a view model of type V that is resolved in OnCreate. Subclasses supply the adapter through
 * SetAdapter and must call BindViews before OnResume, because OnResume and OnPause use the pager
 * and tab layout without null checks. Selection flows both ways: TabSelected writes the tapped
 * position into SelectedTabIndex, and a binding moves the pager when that property changes. The
 * index is saved under SelectedTabIndexKey, and a flag set while saving state makes OnDestroy call
 * KeepViewModelAndDestroy instead of the base teardown.
 */
#nullable disable
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.Tabs;

namespace App.Claims
{
    public abstract class TabbedFragment<V> : FormFragment<V> where V : TabbedViewModelBase<V>
    {
        TabLayoutMediator tabs;
        V vm;
        ViewPager2 vmHolder;
        TabLayout tabLayout;
        /// <summary>
        /// Set in OnSaveInstanceState and cleared in OnResume. When it is true, OnDestroy takes the
        /// KeepViewModelAndDestroy path.
        /// </summary>
        bool destroying;

        /// <summary>
        /// Assigned by subclasses in SetAdapter and handed to the pager in SetUpTabs.
        /// </summary>
        protected FragmentStateAdapter PagerAdapter;

        protected abstract string SelectedTabIndexKey { get; }

        protected abstract void SetAdapter();

        public TabbedFragment() { }

        public TabbedFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        protected override V ViewModel { get { return vm; } }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            vm = ViewModelLocator.Instance.Resolve<V>();
        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            if (savedInstanceState != null)
            {
                // GetInt returns 0 when the key is absent.
                ViewModel.SelectedTabIndex = savedInstanceState.GetInt(SelectedTabIndexKey);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            destroying = false;
            // The adapter is rebuilt on every resume because OnPause removes it from the pager.
            // SetUpTabs then attaches the adapter and creates a new mediator.
            SetAdapter();
            SetUpTabs();
            tabLayout.TabSelected += TabLayout_TabSelected;
        }
        public override void OnPause()
        {
            vmHolder.Adapter = null;
            tabLayout.TabSelected -= TabLayout_TabSelected;
            base.OnPause();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // The null check fails only when ViewModel is null, because ?. makes the index
            // nullable.
            if (ViewModel?.SelectedTabIndex != null)
                outState.PutInt(SelectedTabIndexKey, ViewModel.SelectedTabIndex);
            destroying = true;
            base.OnSaveInstanceState(outState);
        }

        public override void OnDestroy()
        {
            if (!destroying)
                base.OnDestroy();
            else
                KeepViewModelAndDestroy();
        }

        protected void BindViews(Android.Views.View view)
        {
            vmHolder = view?.FindViewById<ViewPager2>(Resource.Id.view_pager);
            tabLayout = view?.FindViewById<TabLayout>(Resource.Id.tab_layout);
        }

        /// <summary>
        /// Tabbed screens show no field errors by default; subclasses may override this.
        /// </summary>
        protected override void OnFieldValidated(string fieldName, string errorMessage, bool isValid, ref bool isContinueEnabled)
        { }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // A change to SelectedTabIndex calls SetTabSelectedIndex, which moves the pager.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.SelectedTabIndex, ListStyle.First, 0, 0).WhenSourceChanges(SetTabSelectedIndex));
        }

        protected override void ReleaseAndroidReferences()
        {
            // The adapter is released before the pager, and the mediator is detached before it is
            // disposed.
            if (vmHolder != null)
            {
                vmHolder.Adapter?.Dispose();
                vmHolder.Adapter = null;
                vmHolder.Dispose();
                vmHolder = null;
            }

            if (tabLayout != null)
            {
                tabLayout.Dispose();
                tabLayout = null;
            }

            tabs?.Detach();
            tabs?.Dispose();
            tabs = null;
            PagerAdapter?.Dispose();
            PagerAdapter = null;
            base.ReleaseAndroidReferences();
        }

        private void SetUpTabs()
        {
            // Calls SetAdapter once more if it left PagerAdapter null.
            if (PagerAdapter == null)
                SetAdapter();
            vmHolder.Adapter = PagerAdapter;
            // false jumps straight to the stored tab without a scroll animation.
            vmHolder.SetCurrentItem(ViewModel.SelectedTabIndex, false);
            // SetUpTabs runs on every resume, so the previous mediator is detached and disposed
            // before a new one is attached to the current pager and tab layout.
            tabs?.Detach();
            tabs?.Dispose();
            tabs = new TabLayoutMediator(tabLayout, vmHolder, new TabTitleStrategy(ViewModel.TabTitles));
            tabs.Attach();
        }

        void TabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // A null tab falls back to index 0.
            ViewModel.SelectedTabIndex = e.Tab?.Position ?? 0;
        }

        void SetTabSelectedIndex()
        {
            // Skips SetCurrentItem when the pager already shows the index, as happens when the
            // change came from a tab tap.
            if (ViewModel.SelectedTabIndex != vmHolder.CurrentItem)
                vmHolder.SetCurrentItem(ViewModel.SelectedTabIndex, false);
        }

        /// <summary>
        /// Labels each tab with the upper-cased title at the same position in the list. The list
        /// needs at least as many entries as the adapter has pages, or the indexer throws.
        /// </summary>
        class TabTitleStrategy : Java.Lang.Object, TabLayoutMediator.ITabConfigurationStrategy
        {
            readonly List<string> tabTitles;
            public TabTitleStrategy(List<string> tabTitles)
            {
                this.tabTitles = tabTitles;
            }

            /// <summary>
            /// Leaves tabTitles null, so OnConfigureTab would throw if this instance were used.
            /// </summary>
            public TabTitleStrategy()
            {
            }

            public TabTitleStrategy(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public void OnConfigureTab(TabLayout.Tab p0, int p1)
            {
                p0.SetText(tabTitles[p1].ToUpper());
            }
        }
    }
}
