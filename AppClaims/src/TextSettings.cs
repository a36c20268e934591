/*
 * Holds three mutable text values, each a plain property over its own backing field with no
 * checks, and each starts as null.
 */
using App.Claims;

namespace App.Claims
{
    internal sealed class TextSettings
    {
        private string _firstText;
        private string _secondText;
        private string _thirdText;

        public string FirstText { get => _firstText; set => _firstText = value; }
        public string SecondText { get => _secondText; set => _secondText = value; }
        public string ThirdText { get => _thirdText; set => _thirdText = value; }
    }
}
