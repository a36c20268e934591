// Namespaces that the claims files' using lines name and that hold no type of their own in this tree.
namespace Bravavel.Mobile.GarvaRel.Core.Resources { }
namespace Bravavel.Mobile.GarvaRel.Core.ViewModels { }
namespace FormatWith { }
