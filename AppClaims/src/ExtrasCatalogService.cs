global using ExtrasCatalogService = App.Claims.IObvetraSurvey;
