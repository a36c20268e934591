global using BoundaryService = App.Claims.IProviderSearch;
