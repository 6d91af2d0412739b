namespace PELDEBEX.Client.Language
{
    public static class LanguageService
    {
        /// <summary>
        /// The program's texts are written in English and no other language ships, so a text is its
        /// own translation.
        /// </summary>
        public static string GetString(string text)
        {
            return text;
        }
    }
}
