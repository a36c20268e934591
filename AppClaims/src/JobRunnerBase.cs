/*
 * Another empty abstract internal base class, declaring no members.
 */
namespace App.Claims
{
    internal abstract class JobRunnerBase
    {
    }
}
