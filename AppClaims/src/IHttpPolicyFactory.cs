global using IHttpPolicyFactory = App.Claims.IRetryPolicyFactory;
