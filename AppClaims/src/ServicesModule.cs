/*
 * Two Autofac modules that register the application's claim services and view models by their
 * concrete types. Each type is registered with InstancePerLifetimeScope, so resolving it again
 * within one lifetime scope returns the same object, while a new scope builds its own. Neither
 * module registers a type under a different service type, so consumers depend on these classes
 * directly.
 */
using Autofac;

namespace App.Claims
{
	/// <summary>
	/// Registers the claim service types and GenericClaimViewModel.
	/// </summary>
	internal sealed class ServicesModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);

			builder.RegisterType<ClaimService7>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimService6>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimService5>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimService2>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimService4>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimService3>()
				.InstancePerLifetimeScope();

			builder.RegisterType<GenericClaimViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimService>()
				.InstancePerLifetimeScope();
		}
	}

	/// <summary>
	/// Registers the view models and pages of the claim flow under the same per-scope lifetime.
	/// </summary>
	internal sealed class RepositoriesModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);

			builder.RegisterType<ISearchViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<TreatmentViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<TreatmentPageViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<MedicalItemViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<BankAccountViewModel2>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimStepViewModel4>()
				.InstancePerLifetimeScope();

			builder.RegisterType<AddressViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimStepViewModel2>()
				.InstancePerLifetimeScope();

			builder.RegisterType<AttachmentsViewModel2>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimStepViewModel3>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimStepViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimViewModel3>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimViewModel>()
				.InstancePerLifetimeScope();

			// QuestionPage is registered here with the view models and gets the same per-scope
			// lifetime.
			builder.RegisterType<QuestionPage>()
				.InstancePerLifetimeScope();

			builder.RegisterType<FinalClaimViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ProviderViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ClaimTreatmentsViewModel>()
				.InstancePerLifetimeScope();

			builder.RegisterType<ReferringProviderSearchViewModel>()
				.InstancePerLifetimeScope();
		}
	}
}
