using IO = System.IO;

namespace PELDEBEX.Client.Config
{
    public static class Map
    {
        /// <summary>
        /// Each name is written into the map page's script, which defines it.
        /// </summary>
        public enum DistanceUnits
        {
            Kilometers,
            Miles
        }

        /// <summary>
        /// The page that the map control loads: the map page shipped beside the application.
        /// </summary>
        public static string GoogleMapURL { get; set; } =
            new System.Uri(IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "GoogleMap.html")).AbsoluteUri;

        public static DistanceUnits DistanceUnit { get; set; } = DistanceUnits.Kilometers;
    }
}
