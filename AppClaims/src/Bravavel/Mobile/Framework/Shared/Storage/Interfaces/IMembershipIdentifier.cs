// The other version's name for the running program's IMemberIdentity (membership number and suffix).
global using IMembershipIdentifier = App.Claims.IMemberIdentity;
