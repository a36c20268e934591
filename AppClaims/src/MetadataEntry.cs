global using MetadataEntry = App.Claims.MetadataItem;
