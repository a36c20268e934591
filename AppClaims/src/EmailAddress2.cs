namespace App.Claims
{
    #region using directives

    using System;
    using Newtonsoft.Json;

    #endregion

    /// <summary>
    /// EmailAddress DTO.
    /// </summary>
    public sealed class EmailAddress2 : ContactBase, IEquatable<EmailAddress2>, ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmailAddress2"/> class.
        /// </summary>
        public EmailAddress2()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailAddress2"/> class.
        /// </summary>
        /// <param name="email">EmailAddress</param>
        public EmailAddress2(EmailAddress2 email)
            : base(email)
        {
            // Fields declared on ContactBase are left to the base constructor.
            EmailAddress = email.EmailAddress;
        }

        /// <summary>
        /// Gets or sets EmailAddress
        /// </summary>
        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }

        public override bool Equals(object obj) => Equals(obj as EmailAddress2);

        /// <summary>
        /// Equality rests on EmailAddress alone, compared ordinally and case-sensitively, so "A@x"
        /// and "a@x" differ. Verification state is ignored.
        /// </summary>
        public bool Equals(EmailAddress2 emailObj)
        {
            // If parameter is not an email entity, return false.
            if (emailObj == null)
            {
                return false;
            }

            // Optimization for a common success case.
            if (ReferenceEquals(this, emailObj))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (GetType() != emailObj.GetType())
            {
                return false;
            }

            return EmailAddress == emailObj.EmailAddress;
        }

        /// <summary>
        /// Uses the same single field as Equals, and a null address hashes to 0.
        /// </summary>
        public override int GetHashCode() => EmailAddress?.GetHashCode() ?? 0;

        public object Clone() => new EmailAddress2(this);
    }
}
