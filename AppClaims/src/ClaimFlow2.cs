/*
 * An empty interface that joins the treatment-step and inpatient-step contracts.
 */
namespace App.Claims
{
    internal interface ClaimFlow2 : ITreatmentStep<ClaimItemViewModel2>, IInpatientStep
    {
    }
}
