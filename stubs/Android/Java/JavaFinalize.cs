// Stands in for the finaliser hook of Java.Lang.Object that app activities override.
namespace Java.Lang
{
    public partial class Object
    {
        protected virtual void JavaFinalize()
        {
        }
    }
}
