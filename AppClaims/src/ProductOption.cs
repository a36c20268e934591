/*
 * Describes a product option bound to JSON and also acts as an equality comparer for such options,
 * comparing them field by field. Equals and GetHashCode use the same thirteen properties, so any
 * two options that Equals accepts get the same hash. This lets sets and dictionaries built with
 * this comparer group them correctly. The comparer works only on its two arguments, never on the
 * instance it is called on.
 */
using System.Diagnostics;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;
namespace App.Claims;

/// <summary>
/// Because the class is abstract, instances come from subclasses; any of them can be passed as the
/// comparer, for example to Distinct or a HashSet.
/// </summary>
public abstract class ProductOption : global::System.Collections.Generic.IEqualityComparer<global::App.Claims.ProductOption>
{
	[global::Newtonsoft.Json.JsonProperty("optId")]
	public string? OptId
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("name")]
	public string? Name
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("summary")]
	public string? Summary
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("excess")]
	public double Excess
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("amount")]
	public string? Amount
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("productSheetPDF")]
	public string? UrlToPdf
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("sisPDF")]
	public string? SisPdf
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("isOffSale")]
	public bool IsOffSale
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("reverseLookUpOptId")]
	public string? ReverseLookUpOptId
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("coverDescription")]
	public string? CoverDescription
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty(PropertyName = "coverLevel")]
	[global::Newtonsoft.Json.JsonConverter(typeof(NullableEnumConverter))]
	public Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.CoverLevel? CoverLevel
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("extraBack")]
	public string? ExtraBack
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("refId")]
	public string? RefId
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	/// <summary>
	/// Returns true for the same reference and false if only one side is null or the runtime types
	/// differ; otherwise it returns true only when every property matches.
	/// </summary>
	public bool Equals(global::App.Claims.ProductOption? x, global::App.Claims.ProductOption? y)
	{
		// This also covers two nulls: Equals(null, null) returns true.
		if (object.ReferenceEquals(x, y))
		{
			return true;
		}

		if (x == null)
		{
			return false;
		}

		if (y == null)
		{
			return false;
		}

		// Runtime types must match, so two different subclasses with equal fields are still
		// unequal; GetHashCode ignores the type, so they can share a hash, which is allowed.
		if (x.GetType() != y.GetType())
		{
			return false;
		}

		// Strings are compared with ==, which is ordinal and case-sensitive, so "Gold" and "gold"
		// differ; two nulls are equal.
		if (!(x.OptId == y.OptId))
		{
			return false;
		}

		if (!(x.Name == y.Name))
		{
			return false;
		}

		if (!(x.Summary == y.Summary))
		{
			return false;
		}

		// Unlike ==, double.Equals treats NaN as equal to NaN, so an option whose Excess is NaN
		// still equals itself.
		if (!(x.Excess.Equals(y.Excess)))
		{
			return false;
		}

		if (!(x.Amount == y.Amount))
		{
			return false;
		}

		if (!(x.UrlToPdf == y.UrlToPdf))
		{
			return false;
		}

		if (!(x.SisPdf == y.SisPdf))
		{
			return false;
		}

		if (!(x.IsOffSale == y.IsOffSale))
		{
			return false;
		}

		if (!(x.ReverseLookUpOptId == y.ReverseLookUpOptId))
		{
			return false;
		}

		if (!(x.CoverDescription == y.CoverDescription))
		{
			return false;
		}

		// CoverLevel is nullable: the values are equal when both are null or both hold the same
		// value, and null against a value is unequal.
		if (!(x.CoverLevel == y.CoverLevel))
		{
			return false;
		}

		if (!(x.ExtraBack == y.ExtraBack))
		{
			return false;
		}

		if (!(x.RefId == y.RefId))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Mixes the same properties in the same order as Equals. obj must not be null, because its
	/// properties are read directly and a null argument throws NullReferenceException.
	/// </summary>
	public int GetHashCode(global::App.Claims.ProductOption obj)
	{
		// HashCode is seeded randomly per process, so hashes differ between runs and must not be
		// stored.
		var hc = new global::System.HashCode();
		hc.Add(obj.OptId);
		hc.Add(obj.Name);
		hc.Add(obj.Summary);
		hc.Add(obj.Excess);
		hc.Add(obj.Amount);
		hc.Add(obj.UrlToPdf);
		hc.Add(obj.SisPdf);
		hc.Add(obj.IsOffSale);
		hc.Add(obj.ReverseLookUpOptId);
		hc.Add(obj.CoverDescription);
		hc.Add(obj.CoverLevel);
		hc.Add(obj.ExtraBack);
		hc.Add(obj.RefId);

		return hc.ToHashCode();
	}
}
