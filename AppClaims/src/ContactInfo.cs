/*
 * Plain JSON data models for a person's contact details and for a feedback report, with property
 * names fixed by Newtonsoft.Json attributes. ContactInfo groups an EmailGroup, a PhoneGroup and an
 * OptionPair of addresses. ContactInfo's equality delegates to each group's equality, and
 * EmailGroup and PhoneGroup compare their slots one by one with object.Equals. FeedbackReport only
 * carries data and does not override equality, so two reports are equal only when they are the
 * same instance.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace App.Claims
{
	/// <summary>
	/// Holds two address slots, serialized as "primary" and "alternate". Equality is slot by slot,
	/// so two groups holding the same addresses in swapped slots are unequal.
	/// </summary>
	public sealed class EmailGroup
	{
		private EmailAddress2 primary;
		private EmailAddress2 alternate;

		[Newtonsoft.Json.JsonPropertyAttribute("primary")]
		public EmailAddress2 Primary
		{
			get
			{
				return primary;
			}
			set
			{
				primary = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute("alternate")]
		public EmailAddress2 Alternate
		{
			get
			{
				return alternate;
			}
			set
			{
				alternate = value;
			}
		}

		public override bool Equals(object obj)
		{
			EmailGroup other = obj as EmailGroup;
			// The as cast yields null for null or a non-EmailGroup argument, which returns false.
			// object.Equals lets either slot be null on one or both sides.
			return other != null && object.Equals(Primary,other.Primary) && object.Equals(Alternate,other.Alternate);
		}

		public override int GetHashCode()
		{
			// Combines the same two members Equals compares, so groups that Equals matches give
			// the same hash code as long as the address type keeps its own hash consistent with
			// its Equals.
			return System.HashCode.Combine(Primary,Alternate);
		}
	}

	/// <summary>
	/// The two int fields start at 0, and the dictionaries and description stay null until they are
	/// assigned or filled by deserialization.
	/// </summary>
	public sealed class FeedbackReport
	{
		private int feedbackType;
		private int feedbackFeature;
		/// <summary>
		/// Readers must check for null before indexing either dictionary.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> systemData;
		private System.Collections.Generic.Dictionary<string, string> contactData;
		private string description;

		[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "feedbackType")]
		public int FeedbackType
		{
			get
			{
				return feedbackType;
			}
			set
			{
				feedbackType = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "feedbackFeature")]
		public int FeedbackFeature
		{
			get
			{
				return feedbackFeature;
			}
			set
			{
				feedbackFeature = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "systemData")]
		public System.Collections.Generic.Dictionary<string, string> SystemData
		{
			get
			{
				return systemData;
			}
			set
			{
				systemData = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "contactData")]
		public System.Collections.Generic.Dictionary<string, string> ContactData
		{
			get
			{
				return contactData;
			}
			set
			{
				contactData = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "description")]
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}
	}

	public sealed class ContactInfo : System.IEquatable<ContactInfo>
	{
		private EmailGroup emailAddresses;
		private PhoneGroup phoneNumbers;
		private OptionPair addresses;

		/// <summary>
		/// Starts every group empty rather than null, so callers can set, say, PhoneNumbers.Mobile
		/// on a new instance directly. Deserialization can still replace a group with null.
		/// </summary>
		public ContactInfo()
		{
			EmailAddresses = new EmailGroup();
			PhoneNumbers = new PhoneGroup();
			Addresses = new OptionPair();
		}

		[Newtonsoft.Json.JsonPropertyAttribute("email")]
		public EmailGroup EmailAddresses
		{
			get
			{
				return emailAddresses;
			}
			set
			{
				emailAddresses = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute("phone")]
		public PhoneGroup PhoneNumbers
		{
			get
			{
				return phoneNumbers;
			}
			set
			{
				phoneNumbers = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute("addresses")]
		public OptionPair Addresses
		{
			get
			{
				return addresses;
			}
			set
			{
				addresses = value;
			}
		}

		/// <summary>
		/// Any object that is not a ContactInfo, including null, is unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			ContactInfo other = obj as ContactInfo;
			if (other == null)
			{
				return false;
			}
			// Hands the cast value to the typed overload, so both paths share one comparison.
			return Equals(other);
		}

		public bool Equals(ContactInfo other)
		{
			if (other == null)
			{
				return false;
			}
			// object.Equals treats two nulls as equal and a single null as unequal, so groups set
			// to null by JSON still compare without throwing. EmailGroup and PhoneGroup compare
			// their members by value.
			if (!object.Equals(EmailAddresses,other.EmailAddresses))
			{
				return false;
			}
			if (!object.Equals(PhoneNumbers,other.PhoneNumbers))
			{
				return false;
			}
			return object.Equals(Addresses,other.Addresses);
		}

		public override int GetHashCode()
		{
			// Hashes the same three groups that Equals checks, keeping hash codes consistent with
			// equality for use as dictionary keys.
			return System.HashCode.Combine(EmailAddresses,PhoneNumbers,Addresses);
		}
	}

	/// <summary>
	/// Holds three number slots. Like EmailGroup, it compares them position by position, and unset
	/// slots compare equal only to unset slots.
	/// </summary>
	public sealed class PhoneGroup
	{
		private PhoneNumber2 mobile;
		private PhoneNumber2 home;
		private PhoneNumber2 alternate;

		[Newtonsoft.Json.JsonPropertyAttribute("mobile")]
		public PhoneNumber2 Mobile
		{
			get
			{
				return mobile;
			}
			set
			{
				mobile = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute("home")]
		public PhoneNumber2 Home
		{
			get
			{
				return home;
			}
			set
			{
				home = value;
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute("alternate")]
		public PhoneNumber2 Alternate
		{
			get
			{
				return alternate;
			}
			set
			{
				alternate = value;
			}
		}

		public override bool Equals(object obj)
		{
			PhoneGroup other = obj as PhoneGroup;
			return other != null && object.Equals(Mobile,other.Mobile) && object.Equals(Home,other.Home) && object.Equals(Alternate,other.Alternate);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(Mobile,Home,Alternate);
		}
	}
}
