/*
 * Where an attachment is picked from: gallery, camera, storage or iCloud.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Services.FileProvider
{
    public enum AttachmentSourceType
    {
        Gallery,
        Camera,
        Storage,
        iCloud,
    }
}
