global using BottomSheetState = App.Claims.NetworkState;
global using BottomSheetStateChangedEventArgs = App.Claims.SearchStateContainer;
