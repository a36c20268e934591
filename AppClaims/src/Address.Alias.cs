// The other version's names of the address screens' view models (AddressEditFragment, AddressLookupFragment).
global using AddressViewModelBase = App.Claims.AddressEditViewModel;
global using AddressLookupViewModel = App.Claims.AlternateAddressEditor;
