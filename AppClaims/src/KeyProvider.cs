global using KeyProvider = App.Claims.IKeyProvider;
