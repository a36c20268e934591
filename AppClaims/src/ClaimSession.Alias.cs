// A claim flow with question pages, as the other generation's claim flows name it.
global using ClaimSession = App.Claims.IQuestionnaire;
