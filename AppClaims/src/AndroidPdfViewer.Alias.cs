global using AndroidPdfViewer = App.Claims.AndroidPdfService;
