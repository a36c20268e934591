// The accident answers of a claim request, as the other generation's claim flows name them.
global using AccidentAnswers = App.Claims.AccidentDetails;
