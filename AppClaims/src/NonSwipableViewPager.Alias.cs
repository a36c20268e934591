global using NonSwipableViewPager = App.Claims.FormPager;
