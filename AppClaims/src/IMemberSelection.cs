/*
 * Treatment step over TreatmentItem3 that adds no members of its own.
 */
namespace App.Claims
{
    public interface IMemberSelection : ITreatmentStep<TreatmentItem3>
    {
    }
}
