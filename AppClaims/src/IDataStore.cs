global using IDataStore = App.Claims.IPreferenceStore;
