/*
 * Holds version data returned by the server and the API version the app reports, and uses them to
 * ask the server whether the Android app is current.
 */
using System;

namespace NordeRex.Core.Shared.DAL.Model
{
    public class Version
    {
        public int VersionID { get; set; }
        public string Name { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public string ReleaseUrl { get; set; }
        public string ReleaseNote { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public bool IsUpToDate { get; set; }

        /// <summary>
        /// Sends the app platform with the API major, minor and build from ApiVersion, for example Android
        /// with 2.0.
        /// </summary>
        public static Version CheckVersion()
        {
            // ApiVersion is built anew on each of these three calls, and each call gives the same
            // values.
            return SAL.RestVersion.CheckVersion((int)VersionEnum.Android,
                                                Version.ApiVersion().Major,
                                                Version.ApiVersion().Minor,
                                                Version.ApiVersion().Build);
        }

        public enum VersionEnum
        {
            Api = 1,
            Android = 2,
            iOS = 3
        }

        public static Version ApiVersion()
        {
            // Build is not set, so it stays 0 and the request carries 2, 0, 0.
            return new Version
            {
                Major = 2,
                Minor = 0,
                Name = "API"
            };
        }
    }
}
