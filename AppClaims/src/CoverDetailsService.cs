global using CoverDetailsService = App.Claims.IPdfViewer;
