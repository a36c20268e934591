/*
 * Converts ProductTier? to and from fixed uppercase tier codes, with a trailing "+" marking the
 * Plus variants. Writing maps each tier to its code, with Basic and any tier without its own case
 * falling back to "BASIC". Reading upper-cases the text first, so "gold" and "Gold" both give
 * Gold. A null token, a null value or unrecognised text gives null rather than an error.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class ProductTierConverter : JsonConverter<ProductTier?>
    {
        public override void WriteJson(
            JsonWriter writer,
            ProductTier? value,
            JsonSerializer serializer)
        {
            // A null tier writes no token at all.
            if (!value.HasValue)
            {
                return;
            }

            switch (value.Value)
            {
                // Although default is listed first, it is taken only when no case matches; Basic
                // has no case of its own and lands here.
                default:
                    writer.WriteValue("BASIC");
                    break;

                case ProductTier.BasicPlus:
                    writer.WriteValue("BASIC+");
                    break;

                case ProductTier.Silver:
                    writer.WriteValue("SILVER");
                    break;

                case ProductTier.SilverPlus:
                    writer.WriteValue("SILVER+");
                    break;

                case ProductTier.Bronze:
                    writer.WriteValue("BRONZE");
                    break;

                case ProductTier.BronzePlus:
                    writer.WriteValue("BRONZE+");
                    break;

                case ProductTier.Gold:
                    writer.WriteValue("GOLD");
                    break;
            }
        }

        public override ProductTier? ReadJson(
            JsonReader reader,
            Type objectType,
            ProductTier? existingValue,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            // A JSON null reads as null without a cast.
            if (reader.Value == null)
            {
                return null;
            }

            // The cast needs a string token; an integer token such as 3 arrives as a boxed long
            // and throws InvalidCastException, which is not caught. Upper-casing makes matching
            // case-insensitive, for example "silver+" becomes "SILVER+" and maps to SilverPlus.
            var tier = ((string)reader.Value)?.ToUpper();
            switch (tier)
            {
                case "GOLD":
                    {
                        return ProductTier.Gold;
                    }

                case "BASIC":
                    {
                        return ProductTier.Basic;
                    }

                case "SILVER+":
                    {
                        return ProductTier.SilverPlus;
                    }

                case "SILVER":
                    {
                        return ProductTier.Silver;
                    }

                case "BRONZE":
                    {
                        return ProductTier.Bronze;
                    }

                case "BASIC+":
                    {
                        return ProductTier.BasicPlus;
                    }

                case "BRONZE+":
                    {
                        return ProductTier.BronzePlus;
                    }
            }

            // Text matching no case reads as null without an exception; nothing is trimmed, so "
            // GOLD" or "PLATINUM" both give null.
            return null;
        }
    }
}
