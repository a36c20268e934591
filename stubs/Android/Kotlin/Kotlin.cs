// Stand-in for the Kotlin standard library bindings (Xamarin.Kotlin.StdLib) that the bindings name.
using Android.Runtime;

namespace Kotlin.Coroutines
{
    [Register("kotlin/coroutines/Continuation", "", "")]
    public partial interface IContinuation : IJavaObject
    {
    }
}

namespace Kotlin.Jvm.Functions
{
    [Register("kotlin/jvm/functions/Function1", "", "")]
    public partial interface IFunction1 : IJavaObject
    {
        Java.Lang.Object Invoke(Java.Lang.Object p0);
    }
}

namespace Kotlin.Jvm.Internal
{
    [Register("kotlin/jvm/internal/DefaultConstructorMarker", DoNotGenerateAcw = true)]
    public sealed partial class DefaultConstructorMarker : Java.Lang.Object
    {
    }
}
