global using LogoutMessage = App.Claims.SequencePair;
