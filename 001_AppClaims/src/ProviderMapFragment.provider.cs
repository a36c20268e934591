using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    public partial class ProviderMapFragment
    {
        private sealed partial class CameraMoveClosure
        {
            internal Position Position;

            internal float ZoomLevel;

            internal bool Animate;

            internal ProviderMapFragment Owner;
        }
    }
}
