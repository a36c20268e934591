global using RadioQuestionView = App.Claims.ChoiceQuestionView;
