/*
 * Abstract internal base class that declares no members or behaviour.
 */
namespace App.Claims
{
    internal abstract class JobHandlerBase
    {
    }
}
