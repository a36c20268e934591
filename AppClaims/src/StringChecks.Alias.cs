// The item text checks, as the other generation's treatment screens name them.
global using StringChecks = App.Claims.ValidationExtensions;
