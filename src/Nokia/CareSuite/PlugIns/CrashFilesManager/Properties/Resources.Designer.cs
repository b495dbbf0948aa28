namespace Nokia.CareSuite.PlugIns.CrashFilesManager.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///     A strongly typed resource class for looking up localized strings in Resources.resx.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        ///     The cached resource manager.
        /// </summary>
        private static ResourceManager resourceManager;

        /// <summary>
        ///     Gets the resource manager of this class.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("Nokia.CareSuite.PlugIns.CrashFilesManager.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceManager;
            }
        }

        /// <summary>
        ///     Gets or sets the culture of the lookups.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        ///     Gets the name of the preference that holds the crash file folder.
        /// </summary>
        internal static string CrashFilePathPreferencesName
        {
            get { return ResourceManager.GetString("CrashFilePathPreferencesName", Culture); }
        }

        /// <summary>
        ///     Gets the name of the preference that holds the crash file server's URL.
        /// </summary>
        internal static string CrashServerPreferencesName
        {
            get { return ResourceManager.GetString("CrashServerPreferencesName", Culture); }
        }

        /// <summary>
        ///     Gets the message given when the product can't be had.
        /// </summary>
        internal static string InitProductError
        {
            get { return ResourceManager.GetString("InitProductError", Culture); }
        }
    }
}
