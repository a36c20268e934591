global using IHelpContentRenderer = App.Claims.IHtmlProvider;
