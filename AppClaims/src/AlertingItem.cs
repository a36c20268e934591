global using AlertingItem = App.Claims.IHomeViewModel;
