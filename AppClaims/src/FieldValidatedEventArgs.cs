global using FieldValidatedEventArgs = App.Claims.StepChangedEventArgs;
