global using IClaimServiceSelectionView = App.Claims.IUrlHandler;
