global using ReportType = App.Claims.Priority2;
