global using PermissionsRequestedEventArgs = App.Claims.PermissionsResultEventArgs;
