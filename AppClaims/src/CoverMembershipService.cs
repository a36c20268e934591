global using CoverMembershipService = App.Claims.IPaymentService;
