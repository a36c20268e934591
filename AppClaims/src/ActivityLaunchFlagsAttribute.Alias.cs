// The other version's name of the launch flags attribute (NavigationService2 reads it from an activity type).
global using ActivityLaunchFlagsAttribute = App.Claims.ActivityLaunchAttribute;
