/*
 * Pairs a fund's code and name with a product's code and name, each read from and written to the
 * matching camelCase JSON key.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class FundProduct
    {
        [JsonProperty("fundCode")]
        public string FundCode { get; set; }

        [JsonProperty("fundName")]
        public string FundName { get; set; }

        [JsonProperty("productCode")]
        public string ProductCode { get; set; }

        [JsonProperty("productName")]
        public string ProductName { get; set; }
    }
}
