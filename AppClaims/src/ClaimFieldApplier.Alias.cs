// The claim field restore helpers, as the other generation's claim flows name them.
global using ClaimFieldApplier = App.Claims.ViewModelJsonExtensions;
