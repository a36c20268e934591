global using ServiceLocator = App.Claims.ViewModelLocator;
