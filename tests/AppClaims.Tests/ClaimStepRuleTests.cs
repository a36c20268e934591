/*
 * Tests the checks each claim wizard step runs before the claim goes on. Each test resolves step
 * view models, sets or leaves fields, calls the step's validate method, then reads the message
 * stored under a field's name in PriorState. Steps that depend on the claim flow's services come
 * from ClaimScope, a child scope that adds the service and repository modules. The start step
 * resolves straight from the root container. The Error helper expects exactly one message per
 * field, so a field with none or with two fails the test through Single.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Xunit;

namespace AppClaims.Tests
{
    // The rules the claim wizard's steps check before the claim goes on, on the step view models of a claim flow's
    // lifetime scope (built as LifetimeScopeHolder builds it; a scope of their own, as a finished flow ends the shared one).
    [Collection("app")]
    public class ClaimStepRuleTests
    {
        /// <summary>
        /// Takes the collection's fixture without keeping it, since no test here calls Reset or
        /// runs app commands.
        /// </summary>
        public ClaimStepRuleTests(AppFixture app)
        {
        }

        [Fact]
        public async Task StartStepNeedsAClaimTypeWithItsCriteriaMet()
        {
            // Resolved from the root container rather than from ClaimScope, because this step
            // needs no flow scope.
            var step = ContainerBootstrap.Container.Resolve<StartClaimViewModel>();

            // With no service chosen, validation fails and records the service-selection message
            // under CurrentService.
            Assert.False(await step.ValidateAsync());
            Assert.Equal(AppResources.ClaimScreenEnsureServiceSelected, Error(step, nameof(step.CurrentService)));

            // A claim type with HasCriteria set still fails, while one without criteria
            // (ModalityId 2) passes, so unmet criteria are enough to block the step.
            step.CurrentService = new ClaimForm { ModalityId = 3, Name = "Remedial massage", HasCriteria = true };
            Assert.False(await step.ValidateAsync());
            step.CurrentService = new ClaimForm { ModalityId = 2, Name = "Physiotherapy" };
            Assert.True(await step.ValidateAsync());
        }

        [Fact]
        public void TreatmentItemNeedsAnItemARecentDateAndAFeeWithinTheMaximum()
        {
            using var scope = ClaimScope();
            var editor = scope.Resolve<ClaimTreatmentsViewModel2>().AddEditTreatmentDetailsViewModel;
            // AddItem starts the editor with a provider, no item and today's date, so the first
            // Validate fails for want of an item and a fee.
            editor.AddItem(new HealthProvider { ProviderId = "2401005E" }, null, DateTime.Today);

            Assert.False(editor.Validate());
            // An item plus a fee of 90, with today's date, is enough to pass.
            editor.TreatmentItem = new DentalProcedure { ItemId = 506, ProcedureCode = "505", ModalityId = 2 };
            editor.TreatmentCost = 90m;
            Assert.True(editor.Validate());

            // One day past two years back is just outside the limit, and the date message is the
            // only one recorded on TreatmentDate.
            editor.TreatmentDate = DateTime.Today.AddYears(-2).AddDays(-1);
            Assert.False(editor.Validate());
            Assert.Equal(AppResources.ClaimScreenAddTreatmentDateLessThan2YearsError, editor.PriorState[nameof(editor.TreatmentDate)].Single().Message);

            // The date goes back to today so only the fee of 100000, above the maximum, fails.
            editor.TreatmentDate = DateTime.Today;
            editor.TreatmentCost = 100000m;
            Assert.False(editor.Validate());
            Assert.Equal(AppResources.ClaimScreenAddTreatmentCostMaxError, editor.PriorState[nameof(editor.TreatmentCost)].Single().Message);
        }

        [Fact]
        public void RestoredTreatmentItemsTotalEachCostTimesItsQuantity()
        {
            using var scope = ClaimScope();
            var flow = scope.Resolve<RetailClaimWithReceiptsViewModel>();
            // The flow holds one saved line, at a cost of 40 with a quantity of 3.
            flow.TreatmentList.Add(new TreatmentItem3 { Item = new DentalProcedure { ItemId = 506, ProcedureCode = "505", ModalityId = 2 }, DateOfTreatment = DateTime.Today, Cost = 40m, Qty = 3 });
            var step = scope.Resolve<ClaimTreatmentsViewModel2>();
            step.ClaimFlow = flow;

            // LoadSavedItems reads the flow's TreatmentList, so ClaimFlow must be set first; the
            // total is 40 × 3 = 120.
            step.LoadSavedItems();

            Assert.Equal(120m, step.TotalCost);
        }

        [Fact]
        public async Task ProviderAttachmentAndAccidentStepsRefuseToGoOnEmpty()
        {
            using var scope = ClaimScope();
            var provider = scope.Resolve<ProviderSearchViewModel2>();
            var attachments = scope.Resolve<ClaimAttachmentsViewModel>();
            var accident = scope.Resolve<AccidentQuestionViewModel>();

            // Each of the three steps is validated with nothing chosen, and each records its own
            // message on its own field.
            Assert.False(await provider.ValidateAsync());
            Assert.Equal(AppResources.ClaimScreenProviderNotSelected, Error(provider, nameof(provider.SelectedProvider)));
            Assert.False(await attachments.ValidateAsync());
            Assert.Equal(AppResources.OshcClaimScreenNoAttachmentsErrorText, Error(attachments, nameof(attachments.Attachments)));
            Assert.False(await accident.ValidateAsync());
            Assert.Equal(AppResources.ClaimsNoOptionSelectedError, Error(accident, nameof(accident.IsAccident)));
        }

        [Fact]
        public async Task BankAccountStepNeedsANameASixDigitBsbAndAnAccountNumber()
        {
            using var scope = ClaimScope();
            var bank = scope.Resolve<BankDetailsForm>();
            // A five-digit BSB is one short of six and fails the minimum-length rule. Name and
            // number are left unset, so one ValidateAsync records all three messages.
            bank.AccountBsb = "06300";

            Assert.False(await bank.ValidateAsync());
            Assert.Equal(AppResources.ClaimScreenAccountNameRequired, Error(bank, nameof(bank.AccountName)));
            Assert.Equal(AppResources.ClaimScreenAccountNumberRequired, Error(bank, nameof(bank.AccountNumber)));
            Assert.Equal(AppResources.ClaimScreenBSBMinLength, Error(bank, nameof(bank.AccountBsb)));
        }

        /// <summary>
        /// Each call opens a new child scope that also registers the service and repository
        /// modules; the tests dispose it with using, so its instances end with each test.
        /// </summary>
        private static ILifetimeScope ClaimScope() => ContainerBootstrap.Container.BeginLifetimeScope(builder =>
        {
            builder.RegisterModule<ServiceModule>();
            builder.RegisterModule<RepositoryModule>();
        });

        /// <summary>
        /// Returns the single message recorded under the field; Single throws when the field has
        /// none or more than one.
        /// </summary>
        private static string Error<TStep>(WizardStepBase<TStep> step, string field)
            where TStep : WizardStepBase<TStep> => step.PriorState[field].Single().Message;
    }
}
