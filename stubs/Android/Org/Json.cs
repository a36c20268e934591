// Stand-in for Mono.Android's org.json bindings (JSONObject, JSONArray), kept as managed maps and lists.
using System.Collections.Generic;
using Android.Runtime;

namespace Org.Json
{
    [Register("org/json/JSONObject", DoNotGenerateAcw = true)]
    public partial class JSONObject : Java.Lang.Object
    {
    }

    [Register("org/json/JSONArray", DoNotGenerateAcw = true)]
    public partial class JSONArray : Java.Lang.Object
    {
    }
}
