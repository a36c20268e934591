using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Generic question product info.
	/// </summary>
	public sealed class FundProduct
	{
		/// <summary>
		/// Gets or sets the fund code.
		/// </summary>
		/// <value>The fund code.</value>
		[JsonProperty("fundCode")]
		public string FundCode { get; set; }

		/// <summary>
		/// Gets or sets the name of the fund.
		/// </summary>
		/// <value>The name of the fund.</value>
		[JsonProperty("fundName")]
		public string FundName { get; set; }

		/// <summary>
		/// Gets or sets the product code.
		/// </summary>
		/// <value>The product code.</value>
		[JsonProperty("productCode")]
		public string ProductCode { get; set; }

		/// <summary>
		/// Gets or sets the name of the product.
		/// </summary>
		/// <value>The name of the product.</value>
		[JsonProperty("productName")]
		public string ProductName { get; set; }
	}
}
