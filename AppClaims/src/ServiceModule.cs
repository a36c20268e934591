/*
 * Registers claim flow and claim-type view models with Autofac in the same way, each under its
 * concrete type with one instance shared per lifetime scope.
 */
using Autofac;

namespace App.Claims
{
    internal sealed class ServiceModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // Because instances are shared per scope, components in the same scope that depend on
            // one of these view models see the same object and its state.
            builder.RegisterType<RetailClaimWithReceiptsViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<RetailClaimViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<ClaimFlowViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<MedicalDoctorClaimViewModel2>().InstancePerLifetimeScope();
            builder.RegisterType<PharmacyClaimViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<OshcOtherClaimFlow>().InstancePerLifetimeScope();
            builder.RegisterType<GenericClaimViewModel>().InstancePerLifetimeScope();
        }
    }
}
