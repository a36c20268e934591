// Members of a binding interface, as the binding's files call them.
namespace Com.Tealium.Core
{
    public partial interface IModule
    {
        bool Enabled { get; set; }
        string Name { get; }
    }
}
