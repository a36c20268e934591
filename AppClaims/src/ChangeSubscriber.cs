global using ChangeSubscriber = App.Claims.IWeakEventListener;
