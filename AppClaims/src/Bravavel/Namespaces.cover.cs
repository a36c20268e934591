// Namespaces that the cover files' using lines name and that hold no type of their own in this tree.
namespace Bravavel.Mobile.GarvaRel.Core.Resources { }
