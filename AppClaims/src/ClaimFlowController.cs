/*
 * Runs an Android claim wizard on top of ClaimWizardBase. Each step maps to a fragment type, which
 * is built through its parameterless constructor, bound to the current flow and shown in the
 * current activity, provided that activity implements IWizardHost. Starting a claim resets earlier
 * state and takes a new lifetime scope before the base flow runs. On submit, a weak reference to
 * the activity is kept, so the finish step closes that same activity even if another has become
 * current. Finishing closes the activity, discards the saved claim only when complete, releases
 * the start view model and resets again.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace App.Claims
{
    public class ClaimFlowController : ClaimWizardBase
    {
        /// <summary>
        /// Set by StartClaimAsync and cleared to null when the claim finishes.
        /// </summary>
        private ClaimForm _flowInstance;
        /// <summary>
        /// Set only by SubmitClaimAsync. FinishActivity prefers it over the current activity and
        /// clears it afterwards. Being weak, it does not keep the activity from being collected.
        /// </summary>
        private WeakReference<Activity> _claimActivityReference;

        public ClaimFlowController(Lazy<IUserFeedbackService> lazyUserFeedbackService,
            Lazy<IAnalyticsService> lazyAnalyticsService, Lazy<ISavedClaimStore> lazySavedClaimStore,
            Lazy<IMainThreadDispatcher> lazyMainThreadDispatcher) : base(
            lazyUserFeedbackService, lazyAnalyticsService, lazySavedClaimStore, lazyMainThreadDispatcher)
        {
        }

        /// <summary>
        /// The as-cast yields null when there is no current activity or it does not implement
        /// IWizardHost.
        /// </summary>
        private IWizardHost ClaimActivity => (object)Microsoft.Maui.ApplicationModel.Platform.CurrentActivity as IWizardHost;

        /// <summary>
        /// Gets the claim form of the current flow.
        /// </summary>
        /// <value>
        /// The claim form of the current flow.
        /// </value>
        public ClaimForm FlowInstance => _flowInstance;

        /// <summary>
        /// Gets fragment for given step.
        /// Creates the fragment, or returns null if a fragment of that type is already present
        /// </summary>
        /// <returns>The fragment for step.</returns>
        /// <param name="step">Step.</param>
        public async Task<Fragment> GetStepFragmentAsync(ClaimStep step)
        {
            var fragmentType = GetStepType(step);

            // A step type that is not a Fragment yields null, which NavigateToStepAsync treats as
            // nothing to show.
            if (TypeExtensions.IsSameOrSubclassOf(fragmentType, typeof(Fragment)))
            {
                var fragment = GetExistingOrCreateNewFragment(step, fragmentType);
                // A null fragment here fails the type pattern below, so no binding happens.
                SetDelegateForFragment(fragment);
                return fragment;
            }

            return null;
        }

        void SetDelegateForFragment(object fragment)
        {
            if (fragment is IClaimFlowBinder delegateHandling)
            {
                delegateHandling.SetClaimFlow(LifetimeScope, CurrentFlow);
            }
        }

        private Fragment GetExistingOrCreateNewFragment(ClaimStep step, Type fragmentType)
        {
            // Fragments are tagged with step.ToString(). The host must also be a FragmentActivity
            // for this cast.
            var existingFragment = ((FragmentActivity)ClaimActivity).SupportFragmentManager.FindFragmentByTag(step.ToString());
            var existingFragmentType = existingFragment?.GetType();

            // Exact type equality: a tagged fragment of the same type returns null so the step is
            // not shown twice. A different type, even a subclass, gets a new instance.
            if (existingFragmentType == fragmentType)
            {
                return null;
            }

            return CreateFragmentOfType(fragmentType);
        }

        private void FinishActivity()
        {
            // No reference was captured, as when a claim is closed before submitting, so the
            // current activity is used instead.
            if (_claimActivityReference == null)
            {
                var claimActivity = (Activity)ClaimActivity;

                if (claimActivity == null)
                {
                    return;
                }

                claimActivity.Finish();
            }
            else
            {
                // If the weak target has been collected, no activity is finished.
                if (_claimActivityReference.TryGetTarget(out Activity activity))
                {
                    activity.Finish();
                }
            }

            _claimActivityReference = null;
        }

        private Fragment CreateFragmentOfType(Type fragmentType)
        {
            // DeclaredConstructors includes non-public constructors, so a private parameterless
            // one is accepted too.
            var constructorInfo = fragmentType.GetTypeInfo().DeclaredConstructors.FirstOrDefault(c => !c.GetParameters().Any());

            if (constructorInfo == null)
            {
                throw new Exception("Constructor for " + fragmentType.Name + "can not be empty.");
            }
            return constructorInfo.Invoke(new object[] { }) as Fragment;
        }

        #region IClaimNavigationService

        /// <inheritdoc />
        public override Task StartClaimAsync(ClaimFlowType claimType, ClaimForm claimForm, long? claimId)
        {
            // Reset runs first, so its EndLifetimeScope call applies to the previous flow's scope
            // rather than the one assigned next.
            Reset();
            SetLifetimeScope(LifetimeScopeHolder.LifetimeScope);
            _flowInstance = claimForm;

            return base.StartClaimAsync(claimType, claimForm, claimId);
        }

        /// <inheritdoc />
        public override void CloseClaim()
        {
            FinishClaim();
        }

        /// <summary>
        /// Resets the navigation service to its default state
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            LifetimeScopeHolder.EndLifetimeScope();
        }

        /// <summary>
        /// Navigates to specified step.
        /// </summary>
        /// <param name="step">Step.</param>
        protected override async Task NavigateToStepAsync(ClaimStep step)
        {
            if (ClaimActivity == null)
            {
                throw new Exception("Unable to resolve CurrentActivity");
            }

            var fragment = await GetStepFragmentAsync(step);

            // Null means the step is not a fragment or a fragment of that type is already shown.
            if (fragment == null)
            {
                return;
            }

            ClaimActivity.ShowFragment(fragment, true);
        }

        /// <summary>
        /// Navigates to previous step.
        /// </summary>
        protected override async Task NavigateBackAsync()
        {
            if (ClaimActivity == null)
            {
                throw new Exception("Unable to resolve CurrentActivity");
            }

            await ClaimActivity.GoBackAsync();
        }

        /// <summary>
        /// Keeps a reference to the claim activity and submits the claim.
        /// </summary>
        protected override Task SubmitClaimAsync()
        {
            _claimActivityReference = new WeakReference<Activity>((Activity)ClaimActivity);
            return base.SubmitClaimAsync();
        }

        /// <summary>
        /// Closes the claim
        /// </summary>
        /// <param name="isClaimComplete">If set to <c>true</c>, a claim submition is completed</param>
        protected override async void FinishClaim(bool isClaimComplete = false)
        {
            // Only on cancellation is MainActivity started from the claim activity's context. A
            // completed claim skips straight to finishing.
            if (!isClaimComplete && ClaimActivity is Context context)
            {
                // Start the main activity with the NEW_TASK flag, in case the claim activity is slow to close
                var intent = new Intent(context, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ReorderToFront | ActivityFlags.NewTask);
                context.StartActivity(intent);
            }

            FinishActivity();

            if (isClaimComplete)
            {
                // Only a completed claim discards its saved copy; a cancelled claim keeps it.
                await DiscardSavedClaimAsync();
            }

            ViewModelLocator.Instance.Release<StartClaimViewModel>();
            _flowInstance = null;
            // Also ends the lifetime scope, matching the fresh scope taken in StartClaimAsync.
            Reset();
        }

        #endregion IClaimNavigationService
    }
}
