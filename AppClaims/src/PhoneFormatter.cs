global using PhoneFormatter = App.Claims.TextFormatter;
