// The other version's name of the page that opts out of the toolbar's navigation icon (PagedFormFragment, FormHostActivity; FormHost reads ITopLevelPage the same way).
global using IconNavigablePage = App.Claims.ITopLevelPage;
