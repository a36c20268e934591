global using ChoiceGroup = App.Claims.FlexboxRadioGroup;
