/*
 * Holds build-wide settings: the configuration fixed at compile time, the data refresh interval
 * and how long short and long messages stay shown. EnvironmentName turns CurrentConfiguration into
 * a label through GetEnvironmentName. RestApiClient reads the same configuration to pick its API
 * host name.
 */
namespace NordeRex.Core.Shared
{
	public class Constants
    {
        public enum BuildConfiguration
        {
            Debug,
            Staging,
            Release
        }
        public static string EnvironmentName
        {
            get
            {
                return GetEnvironmentName(CurrentConfiguration);
            }
        }
        /// <summary>
        /// This is a const, so changing it needs a rebuild. Its value is compiled into every use,
        /// including RestApiClient.GetHostname.
        /// </summary>
        public const BuildConfiguration CurrentConfiguration = BuildConfiguration.Release;
        public const int MinutesBeforeDataRefresh = 5;
        /// <summary>
        /// 1000 ms is 1 s; the long time below, 2500 ms, is 2.5 s.
        /// </summary>
        public const int MillisecondsShortMessageTime = 1000;
        public const int MillisecondsLongMessageTime = 2500;
        public static string GetEnvironmentName(BuildConfiguration configuration)
        {
            switch (configuration)
            {
                case BuildConfiguration.Debug:
                    return "DEV";
                case BuildConfiguration.Staging:
                    return "STAGING";
                case BuildConfiguration.Release:
                    return "version";
                default:
                    // Reached only for a value cast from an int outside the three enum members.
                    return "";
            }
        }
    }
}
