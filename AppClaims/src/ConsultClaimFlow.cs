/*
 * An empty interface: the treatment-step contract applied to procedure lines.
 */
namespace App.Claims
{
    internal interface ConsultClaimFlow : ITreatmentStep<ProcedureLine>
    {
    }
}
