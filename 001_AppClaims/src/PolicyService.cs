global using PolicyService = App.Claims.IPolicyService;
