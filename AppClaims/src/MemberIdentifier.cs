global using MemberIdentifier = App.Claims.MembershipIdentity;
