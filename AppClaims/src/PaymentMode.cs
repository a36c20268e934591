/*
 * Three payment mode choices, named only by their position.
 */
namespace App.Claims
{
    public enum PaymentMode
    {
        Option1,
        Option2,
        Option3,
    }
}
