#pragma warning disable

namespace Refit.Implementation
{
    using System.Diagnostics.CodeAnalysis;
    #nullable disable

    [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
    [ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static partial class GeneratedAppClaims
    {
    }
}
#pragma warning restore
