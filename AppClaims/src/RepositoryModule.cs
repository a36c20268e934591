/*
 * Registers a fixed set of claim view models, forms and steps with Autofac, each under its own
 * concrete type, with one instance shared per lifetime scope. Autofac runs Load when the module is
 * added to a ContainerBuilder. Each type appears only once, so the order of registration does not
 * matter.
 */
using Autofac;

namespace App.Claims
{
    internal sealed class RepositoryModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // Within one scope, every resolve returns the same object, and a new child scope gets
            // a fresh one. A resolve from the root container gives one instance that lasts as long
            // as the container. With no As<> call, each type can be resolved only by its concrete
            // class.
            builder.RegisterType<ProviderSearchViewModel2>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimTreatmentsViewModel2>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimTreatmentsViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimTreatmentsViewModel3>().InstancePerLifetimeScope();
            builder.RegisterType<BankDetailsForm>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimTermsAgreement>().InstancePerLifetimeScope();
            builder.RegisterType<OshcClaimViewModel2>().InstancePerLifetimeScope();
            builder.RegisterType<OshcClaimViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimAttachmentsViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimTermsConfirmer>().InstancePerLifetimeScope();
            builder.RegisterType<InpatientClaimStep>().InstancePerLifetimeScope();
            builder.RegisterType<AccidentQuestionViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimDetailsViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<Questionnaire>().InstancePerLifetimeScope();
            builder.RegisterType<OrthodonticClaimViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<ProviderSearchViewModel3>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimTreatmentsViewModel4>().InstancePerLifetimeScope();
            builder.RegisterType<ReferringProviderViewModel>().InstancePerLifetimeScope();
        }
    }
}
