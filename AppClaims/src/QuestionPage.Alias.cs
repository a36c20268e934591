global using QuestionPage = App.Claims.Questionnaire;
