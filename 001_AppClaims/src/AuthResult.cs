namespace App.Claims
{
    internal sealed class AuthResult
    {
        private AuthResult(InboxItemState state, string? message)
        {
            this.State = state;
            this.Message = message;
        }

        public InboxItemState State { get; }

        public string? Message { get; }

        public static AuthResult Success(long membershipId, int suffix) => new(InboxItemState.Read, null);

        public static AuthResult Reset() => new(InboxItemState.Deleted, null);

        public static AuthResult Failed(string error) => new(InboxItemState.Created, error);
    }
}
