global using BaseClaimRequest = App.Claims.ModalityBase;
