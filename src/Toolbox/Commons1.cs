namespace Toolbox
{
    public static class Commons1
    {
        internal static string Key;

        /// <summary>
        /// Activates the Toolbox API with the given key.
        /// </summary>
        public static void Activate(string key)
        {
            Key = key;
        }
    }
}
