/*
 * Holds a name, a path and a timestamp, set once in the constructor and exposed read-only; no
 * argument is validated, so nulls pass through.
 */
using System;

namespace App.Claims
{
    internal sealed class PathEntry
    {
        private readonly string name;

        private readonly string path;

        private readonly DateTime timestamp;

        public string Name => name;

        public string Path => path;

        public DateTime Timestamp => timestamp;

        public PathEntry(string name, string path, DateTime timestamp)
        {
            this.name = name;
            this.path = path;
            this.timestamp = timestamp;
        }
    }
}
