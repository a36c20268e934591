/*
 * Base for redirection services that exposes ConfigurationMapBase's string and array settings as
 * DefaultValues and DefaultArrayValues.
 */
using System.Collections.Generic;

namespace App.Claims
{
    internal abstract class RedirectionServiceBase : ConfigurationMapBase
    {
        protected Dictionary<string, string> DefaultValues => this.StringSettings;

        protected Dictionary<string, string[]> DefaultArrayValues => this.ArraySettings;
    }
}
