// The answers of one question section, as the other generation's claim flows name them.
global using AnswerSection = App.Claims.SectionAnswers;
