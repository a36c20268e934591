global using BindingMode = App.Claims.ListStyle;
