global using CacheSettings = App.Claims.ICurrentUserProvider;
