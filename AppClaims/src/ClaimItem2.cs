namespace App.Claims
{
    /// <summary>
    /// A queued upload of claim files: the member and family it is sent for, the files (JSON of the
    /// upload items), the request headers (JSON) and the address it goes to.
    /// </summary>
    public sealed class ClaimItem2 : EntityBase<ClaimItem2>
    {
        public string ClaimId { get; set; }

        public int? MemberIndex { get; set; }

        public long? FamilyId { get; set; }

        public string ClaimFiles { get; set; }

        public string Headers { get; set; }

        public string RequestUri { get; set; }
    }
}
