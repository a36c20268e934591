/*
 * Adds two JSON-ignored aliases: Name reads and writes Alias, and ChatId returns Id.
 */
namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    public sealed partial class TypeReference
    {
        [JsonIgnore]
        public string Name { get => this.Alias; set => this.Alias = value; }

        [JsonIgnore]
        public Guid ChatId => this.Id;
    }
}
