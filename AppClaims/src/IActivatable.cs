global using IActivatable = App.Claims.ISelectableMembers;
