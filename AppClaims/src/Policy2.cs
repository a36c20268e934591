global using Policy2 = App.Claims.MembershipRecord;
