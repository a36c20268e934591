global using LocationChangedMessage = App.Claims.PositionHolder;
