namespace App.Claims
{
    /// <summary>
    /// Environment choice, in order from Local (1) to Production (6), with Default 0; then the kinds
    /// a configuration value can have (String to Json), which RedirectionService checks pushed values by.
    /// </summary>
    internal enum ConfigurationMode
    {
        Default = 0,
        Local = 1,
        Development = 2,
        Test = 3,
        Staging = 4,
        PreProduction = 5,
        Production = 6,
        String = 7,
        Uri = 8,
        Long = 9,
        Int = 10,
        Enum = 11,
        Json = 12,
    }
}
