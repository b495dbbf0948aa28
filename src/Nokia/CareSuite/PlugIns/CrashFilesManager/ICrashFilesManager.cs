namespace Nokia.CareSuite.PlugIns.CrashFilesManager
{
    using System.Net;

    /// <summary>
    /// Factory method for creating DefaultWebProxy.
    /// </summary>
    public delegate IWebProxy DefaultWebProxyProvider();

    /// <summary>
    /// Interface for the Crash Files Manager Service.
    /// </summary>
    [System.CLSCompliant(false)]
    public interface ICrashFilesManager
    {
        /// <summary>
        /// Reads the apcrash crash report,
        ///  and then it sends it by post to the server for storing the content.
        /// </summary>
        void ReadAndUploadCrashFilesAsync();

        /// <summary>
        /// This is the method that will delete all the crash files.
        /// </summary>
        void ReadAndDeleteCrashFilesAsync();

        /// <summary>
        /// This method retrieves the serial number from the connected phone.
        /// </summary>
        /// <returns>The phone serial number.</returns>
        string GetSerialNumber();
    }
}
