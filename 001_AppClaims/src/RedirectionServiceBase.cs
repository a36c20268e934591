namespace App.Claims
{
    internal abstract class RedirectionServiceBase
    {
    }
}
