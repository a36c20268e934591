namespace App.Claims
{
    /// <summary>
    /// A binding between a source property and a view; Detach stops it.
    /// </summary>
    public abstract class Binding2 : BindingBridge
    {
    }
}
