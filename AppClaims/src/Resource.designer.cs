#pragma warning disable 1591

namespace App.Claims
{
}

namespace Bravavel.Mobile.Model.Resource
{
}
#pragma warning restore 1591
