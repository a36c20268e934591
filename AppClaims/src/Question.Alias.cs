global using Question = App.Claims.ClaimQuestion;
