namespace App.Claims
{
    /// <summary>
    /// The other version's name for the greeting name of <see cref="PersonNameExtensions"/>.
    /// </summary>
    internal static class GreetingNameFormatter
    {
        public static string GetName(CoveredPerson person) => person.GetFirstNameOrLastName();
    }
}
