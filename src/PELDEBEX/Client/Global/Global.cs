using IO = System.IO;

namespace PELDEBEX.Client.Global
{
    public static class Global
    {
        /// <summary>
        /// The application's temp folder.
        /// </summary>
        public static string TempPath => IO.Path.Combine(IO.Path.GetTempPath(), "PELDEBEX");
    }
}
