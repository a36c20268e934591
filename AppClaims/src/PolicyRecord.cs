global using PolicyRecord = App.Claims.MembershipResponse;
