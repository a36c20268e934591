global using IInboxClient = App.Claims.IInboxService;
