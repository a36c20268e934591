namespace App.Claims
{
    public sealed class PlaceholderMarker
    {
    }
}
