/*
 * Holds a provider category and a set of provider types together as one copyable value.
 */
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims;

public struct ProviderFilter2
{
    public ProviderCategory Category { readonly get => category; set => category = value; }

    /// <summary>
    /// Copying the struct copies only the array reference, so copies share the same elements and
    /// see each other's element changes.
    /// </summary>
    public ProviderType[] Types { readonly get => types; set => types = value; }

    ProviderCategory category;

    ProviderType[] types;
}
