namespace App.Claims
{
    /// <summary>
    /// Provides an error view.
    /// </summary>
    public interface IErrorViewProvider
    {
        /// <summary>
        /// Gets the error view.
        /// </summary>
        Android.Views.View GetErrorView();
    }
}
