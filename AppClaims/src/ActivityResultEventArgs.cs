/*
 * Immutable message pairing an Android activity Result code with an optional string payload.
 */
using Android.App;

namespace App.Claims
{
    public class ActivityResultEventArgs : MessageBase
    {
        #region Fields

        private readonly Result resultCode;

        private readonly string data;

        #endregion

        #region Constructors and Destructors

        public ActivityResultEventArgs(
            Result
                resultCode,
            string
                data)
        {
            this.resultCode = resultCode;
            this.data = data;
        }

        /// <summary>
        /// This overload leaves Data null, so receivers must treat Data as optional.
        /// </summary>
        public ActivityResultEventArgs(
            Result
                resultCode)
        {
            this.resultCode = resultCode;
        }

        #endregion

        #region Public Properties

        public Result ResultCode => this.resultCode;

        public string Data => this.data;

        #endregion
    }
}
