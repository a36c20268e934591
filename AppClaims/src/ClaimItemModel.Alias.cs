// A fee schedule item of a medical claim, as the other generation's treatment screens name it.
global using ClaimItemModel = App.Claims.FeeScheduleItem;
