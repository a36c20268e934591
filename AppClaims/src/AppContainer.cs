global using AppContainer = App.Claims.ViewModelLocator;
