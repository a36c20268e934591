namespace App.Claims
{
    /// <summary>
    /// Target binding
    /// </summary>
    internal sealed class TargetBinding
    {
        /// <summary>
        /// Gets or sets a value indicating whether a target is bound
        /// </summary>
        public bool HasTarget { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the target is enabled
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether the flow is completed
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Gets or sets Target
        /// </summary>
        public Membership2 Target { get; set; }

        /// <summary>
        /// Gets an unbound result
        /// </summary>
        /// <returns>TargetBinding Unbound result</returns>
        public static TargetBinding Unbound()
        {
            // Unbound and Completed set the same fields except IsCompleted, which is the only way
            // to tell the two results apart.
            return new TargetBinding
            {
                HasTarget = false,
                IsEnabled = false,
                Target = null,
                IsCompleted = false
            };
        }

        /// <summary>
        /// Gets a completed result
        /// </summary>
        /// <returns>TargetBinding Completed result</returns>
        public static TargetBinding Completed()
        {
            // IsCompleted has a private setter, so these factories are the only place it can
            // become true.
            return new TargetBinding
            {
                HasTarget = false,
                IsEnabled = false,
                Target = null,
                IsCompleted = true
            };
        }

        /// <summary>
        /// Gets a bound result
        /// </summary>
        /// <param name="isEnabled">Whether the target is enabled</param>
        /// <param name="target">Target</param>
        /// <returns>TargetBinding Bound result</returns>
        public static TargetBinding Bound(bool isEnabled, Membership2 target)
        {
            // IsCompleted is left at its default false here. HasTarget is true even when target is
            // null, so callers cannot rely on HasTarget alone to guarantee a non-null Target.
            return new TargetBinding
            {
                HasTarget = true,
                IsEnabled = isEnabled,
                Target = target
            };
        }
    }
}
