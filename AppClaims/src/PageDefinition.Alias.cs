// A question page of a claim modality, as the other generation's claim flows name it.
global using PageDefinition = App.Claims.GenericQuestionSection;
