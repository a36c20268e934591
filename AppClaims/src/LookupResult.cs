namespace App.Claims
{
    /// <summary>
    /// Holds an optional Guid identifier and a PermissionStatus2 context. Both are set only by the
    /// constructor, because the setters are private.
    /// </summary>
    public sealed class LookupResult
    {
        public LookupResult(System.Guid? identifier, PermissionStatus2 context)
        {
            this.Identifier = identifier;
            this.Context = context;
        }

        public System.Guid? Identifier { get; private set; }

        public PermissionStatus2 Context { get; private set; }
    }
}
