namespace SELDAREX_Constants
{
    using System.Collections.Generic;
    using System.Linq;

    public static class CSeldarexApplicationsGuids
    {
        private static readonly Dictionary<string, string> applications = new Dictionary<string, string>()
        {
            { "BackEnd", "5f1c2a4e-8d3b-4c7a-9e21-0b6d4f3a7c15" },
            { "Web",     "a3e9d7b2-61f4-4b8e-8c05-2d7f9e1b4a63" },
            { "Mobile",  "c84b0f6d-2e5a-47d1-b3f9-7a1e6c2d8b40" },
        };

        /// <summary>
        /// Gets the guid of an application.
        /// </summary>
        /// <param name="shortName">The short name of application.</param>
        /// <returns>The guid, or null for an unknown short name.</returns>
        public static string Get(string shortName)
        {
            string guid;
            return applications.TryGetValue(shortName, out guid) ? guid : null;
        }

        /// <summary>
        /// Gets the short name of an application; throws for an unknown guid.
        /// </summary>
        /// <param name="guid">The guid of application.</param>
        /// <returns>The short name.</returns>
        public static string Parse(string guid)
        {
            return applications.First(a => a.Value == guid).Key;
        }
    }
}
