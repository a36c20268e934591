/*
 * Carries the outcome of a claim operation as a status plus either an error message or a
 * collection of health providers. It is built only through the three static factories because
 * every setter is private, and callers read Status to know which other field is meaningful.
 */
using System.Collections.Generic;

namespace App.Claims
{
    public struct OperationResult
    {
        public enum ResultStatus
        {
            Success,
            Invalid,
            Failed,
            Incomplete,
            Pending,
            /// <summary>
            /// Cancelled and None share Invalid's underlying value, so an Invalid status compares
            /// equal to both.
            /// </summary>
            Cancelled = Invalid,
            None = Invalid
        }

        private IEnumerable<HealthProvider> providers;

        private ResultStatus status;

        private string error;

        public IEnumerable<HealthProvider> Providers
        {
            readonly get
            {
                return providers;
            }
            private set
            {
                providers = value;
            }
        }

        public ResultStatus Status
        {
            readonly get
            {
                return status;
            }
            private set
            {
                status = value;
            }
        }

        public string Error
        {
            readonly get
            {
                return error;
            }
            private set
            {
                error = value;
            }
        }

        public static OperationResult Success()
        {
            return new OperationResult { Status = ResultStatus.Success };
        }

        public static OperationResult Failure(string error, bool isInvalid = false, bool isIncomplete = false)
        {
            // isInvalid wins over isIncomplete, so Failure(msg, true, true) gives Invalid,
            // Failure(msg, false, true) gives Incomplete, and both false gives Failed.
            return new OperationResult
            {
                Error = error,
                Status = isInvalid ? ResultStatus.Invalid : (isIncomplete ? ResultStatus.Incomplete : ResultStatus.Failed)
            };
        }

        public static OperationResult WithProviders(IEnumerable<HealthProvider> providers)
        {
            // default leaves Status at Success, the enum's zero value, and Error null, so Status
            // must be overwritten with Pending.
            OperationResult result = default(OperationResult);
            result.Status = ResultStatus.Pending;
            result.Providers = providers;
            return result;
        }
    }
}
