global using EmailValidationEventArgs = App.Claims.PromptEventArgs;
