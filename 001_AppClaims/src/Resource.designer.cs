#pragma warning disable 1591

namespace App.Claims
{
}
#pragma warning restore 1591
