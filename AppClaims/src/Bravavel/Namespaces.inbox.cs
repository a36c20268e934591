// Namespaces that the inbox files' using lines name and that hold no type of their own in this tree.
// Their files read AppResources through Bravavel.Mobile.GarvaRel.Core.Resources; the class stands in Bravavel.Mobile.MyBravavel.Core.Resources.
global using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace Bravavel.Mobile.GarvaRel.Core.Resources { }

namespace Droid.BravavelApp.Constants { }
