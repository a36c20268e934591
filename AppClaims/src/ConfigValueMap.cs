/*
 * A dictionary from string keys to configuration modes that adds no members.
 */
namespace App.Claims
{
    using System.Collections.Generic;

    internal sealed class ConfigValueMap : Dictionary<string, ConfigurationMode>
    {
    }
}
