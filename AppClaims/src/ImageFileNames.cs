/*
 * Image name constants, each a string equal to its own identifier, such as MyHealthProfile.
 */
namespace App.Claims
{
    internal static class ImageFileNames
    {
        public const string GpFitnessRoutineCodeView = "GpFitnessRoutineCodeView";
        public const string GpFitnessRoutineDefaultView = "GpFitnessRoutineDefaultView";
        public const string MyHealthProfile = "MyHealthProfile";
        public const string SpirometryPeakFlow = "SpirometryPeakFlow";
    }
}
