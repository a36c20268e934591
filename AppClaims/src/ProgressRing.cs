global using ProgressRing = App.Claims.AnimatedProgressView;
