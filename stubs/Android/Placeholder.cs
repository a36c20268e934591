namespace Java.Lang { public class Object { } }
