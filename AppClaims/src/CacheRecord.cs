global using CacheRecord = App.Claims.TypeReference;
