global using AppNotification = App.Claims.MembershipNotice;
