global using BindingFactory2 = App.Claims.BindingFactory;
