using System;
using Android.Content;
using Android.Runtime;
using Android.Views.InputMethods;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// The other version's view-model fragment, joined to the running program's <see cref="BaseFragment{TViewModel}"/>:
    /// adds bindings kept until the references are released and a page name logged on each resume.
    /// </summary>
    public abstract class ViewModelFragment2<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : MessengerViewModelBase
    {
        private readonly List<Binding2> bindings = new List<Binding2>();

        protected ViewModelFragment2()
        {
        }

        protected ViewModelFragment2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected string PageName { get; set; }

        public override void OnResume()
        {
            base.OnResume();
            if (!string.IsNullOrEmpty(this.PageName))
            {
                ContainerBootstrap.Container.Resolve<IAnalyticsService>().LogEvent(this.PageName, null, true, false, null);
            }
        }

        protected void AddBinding(Binding2 binding)
        {
            this.bindings.Add(binding);
        }

        protected void ConnectBinding(Binding2 binding) => this.AddBinding(binding);

        protected void AddBinding<TSource, TTarget>(Binding3<TSource, TTarget> binding) => this.AddBinding((Binding2)binding);

        protected void HideKeyboard()
        {
            var inputMethodManager = this.Activity?.GetSystemService(Context.InputMethodService) as InputMethodManager;
            var currentFocus = this.Activity?.CurrentFocus;
            if (inputMethodManager != null && currentFocus != null)
            {
                inputMethodManager.HideSoftInputFromWindow(currentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            foreach (Binding2 binding in this.bindings)
            {
                binding.Detach();
            }

            this.bindings.Clear();
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// The other version's field-state call (its PIN screen): an invalid field is brought into view.
        /// </summary>
        protected void SetFieldValidationState(bool isValid, bool scrollIfNotValid, Android.Views.View view)
        {
            if (!isValid && scrollIfNotValid)
            {
                view?.RequestFocus();
            }
        }

        /// <summary>
        /// The other version's name of the same call (its address screens).
        /// </summary>
        protected void UpdatePasteEventArgFor(bool isValid, bool scrollIfNotValid, Android.Views.View view) => this.SetFieldValidationState(isValid, scrollIfNotValid, view);
    }

    /// <summary>
    /// Another name of the other version for <see cref="ViewModelFragment{TViewModel}"/> (its screens override the validation hook).
    /// </summary>
    public abstract class ViewModelFragment3<TViewModel> : ViewModelFragment<TViewModel>
        where TViewModel : MessengerViewModelBase
    {
        protected ViewModelFragment3()
        {
        }

        protected ViewModelFragment3(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The claim flow of the current claim; the other version's screens also name it
        /// CurrentClaimFlow and ClaimFlowName.
        /// </summary>
        protected IClaimFlow Flow => LifetimeScopeHolder.LifetimeScope.Resolve<IClaimFlowService>().CurrentFlow;

        protected IClaimFlow CurrentClaimFlow => this.Flow;

        protected IClaimFlow ClaimFlowName => this.Flow;

        protected string FlowKey { get; set; }

        /// <summary>
        /// The screen's title; the other version's screens also name it ToolbarTitle and SearchPrompt.
        /// </summary>
        protected string ScreenTitle { get; set; }

        protected string ToolbarTitle
        {
            get => this.ScreenTitle;
            set => this.ScreenTitle = value;
        }

        protected string SearchPrompt
        {
            get => this.ScreenTitle;
            set => this.ScreenTitle = value;
        }

        /// <summary>
        /// Brings an invalid field into view when asked to; the other version's screens also name
        /// it SetLabelVisibility, SetValidationVisibility, TryUpdateEditTextErrorState and ShowViewWithReason.
        /// </summary>
        protected void UpdateFieldState(bool isValid, bool scrollIfNotValid, Android.Views.View view)
        {
            if (!isValid && scrollIfNotValid)
            {
                view?.RequestFocus();
            }
        }

        protected void SetLabelVisibility(bool isValid, bool scrollIfNotValid, Android.Views.View view) => this.UpdateFieldState(isValid, scrollIfNotValid, view);

        protected void SetValidationVisibility(bool isValid, bool scrollIfNotValid, Android.Views.View view) => this.UpdateFieldState(isValid, scrollIfNotValid, view);

        protected void TryUpdateEditTextErrorState(bool isValid, bool scrollIfNotValid, Android.Views.View view) => this.UpdateFieldState(isValid, scrollIfNotValid, view);

        protected void ShowViewWithReason(bool isValid, bool scrollIfNotValid, Android.Views.View view) => this.UpdateFieldState(isValid, scrollIfNotValid, view);

    }

    /// <summary>
    /// Another name of the other version for <see cref="ViewModelFragment2{TViewModel}"/>.
    /// </summary>
    public abstract class ViewModelFragment<TViewModel> : ViewModelFragment2<TViewModel>
        where TViewModel : MessengerViewModelBase
    {
        protected ViewModelFragment()
        {
        }

        protected ViewModelFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            if (this.ViewModel is IValidationSource model)
            {
                model.ValidationChanged += this.OnFieldValidated;
            }
        }

        public override void OnPause()
        {
            if (this.ViewModel is IValidationSource model)
            {
                model.ValidationChanged -= this.OnFieldValidated;
            }

            base.OnPause();
        }

        protected virtual void OnFieldValidated(string memberName, string label, bool isAnnounceable, ref bool isFirstError)
        {
        }

        private void OnFieldValidated(object sender, PromptEventArgs args)
        {
            bool isFirstError = args.IsSelected;
            this.OnFieldValidated(args.Title, args.Message, args.IsCancelable, ref isFirstError);
            args.IsSelected = isFirstError;
        }
    }
}
