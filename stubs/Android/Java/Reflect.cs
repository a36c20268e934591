// Stand-in for Mono.Android's java.lang.reflect.Field: a static field or property of the managed peer type,
// found by its Java name (case and underscores ignored).
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    public sealed partial class Class
    {
        public Reflect.Field GetDeclaredField(string name)
        {
            string key = name.Replace("_", string.Empty);
            // Unlike Java's exact match, this ignores underscores and case and finds static
            // members only.
            var member = Type.GetMembers(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => (m is FieldInfo || m is PropertyInfo) && string.Equals(m.Name.Replace("_", string.Empty), key, StringComparison.OrdinalIgnoreCase));
            // Missing names throw Java.Lang.Exception, not Java's NoSuchFieldException.
            return member == null ? throw new Exception(name) : new Reflect.Field(member);
        }
    }
}

namespace Java.Lang.Reflect
{
    [Register("java/lang/reflect/Field", DoNotGenerateAcw = true)]
    public sealed partial class Field : Java.Lang.Object
    {
        private readonly MemberInfo member;

        internal Field(MemberInfo member) { this.member = member; }

        public bool Accessible { get; set; }

        public void Set(Java.Lang.Object @object, Java.Lang.Object value)
        {
            if (member is FieldInfo field) field.SetValue(@object, value);
            else if (member is PropertyInfo property && property.CanWrite) property.SetValue(@object, value);
            else throw new IllegalArgumentException(member.Name);
        }
    }
}
