/*
 * Carries an activity Result code and, when built with the second constructor, a string exposed as
 * Detail.
 */
namespace App.Claims;

using Android.App;

public class ActivityResultMessage : PayloadHolder
{
    private readonly Result resultCode;
    private readonly string? selectedFeature;

    public ActivityResultMessage(Result resultCode)
    {
        this.resultCode = resultCode;
    }

    public ActivityResultMessage(Result resultCode, string selectedFeature)
    {
        this.resultCode = resultCode;
        this.selectedFeature = selectedFeature;
    }

    public Result Result => this.resultCode;

    /// <summary>
    /// Null when the one-argument constructor was used.
    /// </summary>
    public string? Detail => this.selectedFeature;
}
