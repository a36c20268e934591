/*
 * Off or On; Left is an alias equal to On, so both are 1.
 */
namespace App.Claims
{
    public enum ToggleMode
    {
        Off,
        On,
        Left = On,
    }
}
