global using MessageType = App.Claims.ServiceSelectionMessageType;
