global using ContactChangedMessage = App.Claims.ReadOnlyFlag;
