// Stand-in for the framework's own resource ids (Android.Resource): the ones the app names.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
            public const int List = 0x0102000a;
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
            public const int Message = 0x0102000b;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Title = 0x01020016;
        }

        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            public const int SimpleDropDownItem1Line = 0x0109000a;
        }

        public sealed partial class Color
        {
            public const int Transparent = 0x0106000d;
            public const int White = 0x0106000b;
            public const int Black = 0x0106000c;
        }

        public sealed partial class Attribute
        {
            public const int SelectableItemBackground = 0x0101030e;
            public const int StateChecked = 0x010100a0;
            public const int StatePressed = 0x010100a7;
            public const int StateEnabled = 0x0101009e;
            public const int StateSelected = 0x010100a1;
            public const int StateFocused = 0x0101009c;
            public const int ActionBarSize = 0x010102eb;
        }

        public sealed partial class Drawable
        {
            public const int ProgressHorizontal = 17301612;
        }

        public sealed partial class Transition
        {
            public const int NoTransition = 0x010f0000;
            public const int Move = 0x010f0001;
        }

        public sealed partial class Integer
        {
            public const int ConfigShortAnimTime = 0x010e0000;
            public const int ConfigMediumAnimTime = 0x010e0001;
            public const int ConfigLongAnimTime = 0x010e0002;
        }

        public sealed partial class String
        {
            public const int Ok = 0x0104000a;
            public const int Cancel = 0x01040000;
        }

        public sealed partial class Style
        {
            public const int WidgetProgressBarHorizontal = 0x01030078;
        }

        public sealed partial class Animation
        {
            public const int FadeIn = 0x010a0000;
            public const int FadeOut = 0x010a0001;
            public const int SlideInLeft = 0x010a0002;
            public const int SlideOutRight = 0x010a0003;
        }
    }
}
