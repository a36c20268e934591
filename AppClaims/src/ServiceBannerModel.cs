global using ServiceBannerModel = App.Claims.DialogMessage;
