namespace Nokia.CareSuite.PlugIns.CrashFilesManager
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using Nokia.CareSuite.Applications;
    using Nokia.CareSuite.Diagnostics;
    using Nokia.CareSuite.Net.SelectedProxy;
    using Nokia.CareSuite.Preferences;
    using Nokia.CareSuite.ProductAdaptation;
    using Nokia.ProductApi.Product;
    using Nokia.ProductApi.ProductInformation;
    using System.ComponentModel.Composition;
    using System.Linq;

    /// <summary>
    ///     Manages the crash files.
    /// </summary>
    [Export(typeof(ICrashFilesManager))]
    public sealed class CrashFilesManager : ICrashFilesManager
    {
        /// <summary>
        ///     Folder that the crash files are saved to.
        /// </summary>
        private readonly string crashFilePath;

        /// <summary>
        ///     Url to the crash file server.
        /// </summary>
        private readonly string crashFileServerUrl;

        /// <summary>
        /// Application Information.
        /// </summary>
        private readonly IApplicationInfo applicationInfo;

        /// <summary>
        /// Default Web proxy provider.
        /// </summary>
        private readonly DefaultWebProxyProvider defaultWebProxyProvider;

        /// <summary>
        ///    Papi provider.
        /// </summary>
        private readonly IPapi papi;

        /// <summary>
        ///     General purpouse preferences.
        /// </summary>
        private readonly IPreferences preferences;

        /// <summary>
        /// System helper which contains all IO and System interactions.
        /// </summary>
        private readonly ISystemHelper systemHelper;

        /// <summary>
        /// Selected proxy provider.
        /// </summary>
        private readonly ISelectedProxy selectedProxy;

        /// <summary>
        ///     An instance of the product which files shall be handled.
        /// </summary>
        private IProduct7 product;

        /// <summary>
        /// Initializes a new instance of the CrashFilesManager class.
        /// </summary>
        /// <param name="papi"> Papi instance. </param>
        /// <param name="preferences"> Preferences instance. </param>
        /// <param name="applicationInfo"> ApplicationInfo instance. </param>
        /// <param name="selectedProxy"> SelectedProxy instance. </param> 
        [CLSCompliant(false), ImportingConstructor]
        public CrashFilesManager(IPapi papi, IPreferences preferences, IApplicationInfo applicationInfo, ISelectedProxy selectedProxy)
            : this(papi, preferences, applicationInfo, selectedProxy, new SystemHelper(), new DefaultWebProxyProvider(() => WebRequest.GetSystemWebProxy()))
        {
        }

        /// <summary>
        /// Initializes a new instance of the CrashFilesManager class with custom provider.
        /// </summary>
        /// <param name="papi"> Papi instance. </param>
        /// <param name="preferences"> Preferences instance. </param>
        /// <param name="applicationInfo"> ApplicationInfo instance. </param>
        /// <param name="selectedProxy"> SelectedProxy instance. </param>
        /// <param name="systemHelper"> The system file system helper. </param>
        /// <param name="defaultWebProxyProvider"> Default Web Proxy. </param>
        internal CrashFilesManager(IPapi papi, 
            IPreferences preferences, 
            IApplicationInfo applicationInfo,
            ISelectedProxy selectedProxy,
            ISystemHelper systemHelper,
            DefaultWebProxyProvider defaultWebProxyProvider)
        {
            this.papi = papi;
            this.preferences = preferences;
            this.systemHelper = systemHelper;
            this.applicationInfo = applicationInfo;
            this.selectedProxy = selectedProxy;
            this.defaultWebProxyProvider = defaultWebProxyProvider;

            this.crashFileServerUrl = this.preferences.GetApplicationPreferenceAccessor().Read<string>(Properties.Resources.CrashServerPreferencesName);
            
            this.crashFilePath = this.preferences.GetApplicationPreferenceAccessor().Read<string>(Properties.Resources.CrashFilePathPreferencesName);
            // Read must return a non-null path, or Replace throws. The placeholder
            // $(CommonApplicationData) expands to the machine-wide application data folder, so
            // every user of the machine shares one crash file directory.
            this.crashFilePath = this.crashFilePath.Replace("$(CommonApplicationData)", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        }

        /// <summary>
        /// Reads the product serial number.
        /// </summary>
        /// <returns>Serial number in the product.</returns>
        public string GetSerialNumber()
        {
            try
            {
                this.InitProduct();
                // InitProduct raises InvalidOperationException, not COMException, so only a failed
                // IMEI read falls through to the empty string.
                return this.product.ProductInformation.ProductInfo.ReadSerialNumber(EnumInfoSerialNumber.EnumInfoSerialNumberImei);
            }
            catch (COMException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Uploads the crash file from product to crash file server.
        /// </summary>
        public void ReadAndUploadCrashFilesAsync()
        {
            // The work runs on a pool thread and the method returns at once. No completion or
            // error is reported to the caller.
            this.systemHelper.QueueUserWorkItem(this.ReadAndUploadCrashFiles);
        }

        /// <summary>
        /// Deletes crash files from the phone.
        /// </summary>
        public void ReadAndDeleteCrashFilesAsync()
        {
            this.systemHelper.QueueUserWorkItem(this.ReadAndDeleteCrashFiles);
        }

        /// <summary>
        /// Reads XFilse from the product.
        /// </summary>
        /// <param name="savePath">Where should the files be saved.</param>
        /// <returns>All crash files read from the phone.</returns>
        internal ReadOnlyCollection<XFileObject> ReadXFilesFromProduct(string savePath)
        {
            try
            {
                this.InitProduct();
                List<XFileObject> xFileList = new List<XFileObject>();

                Tracer<CrashFilesManager>.WriteInformation("Reading XFile and saving it to " + savePath);

                XFileObjects xFiles = this.product.ProductInformation.XFile.ReadXFiles(savePath);
                foreach (XFileObject xFile in xFiles)
                {
                    xFileList.Add(xFile);
                }

                return xFileList.AsReadOnly();
            }
            catch (COMException)
            {
                // An empty collection means the read failed or there were no files. Unlike the
                // mobile crash read, no warning is traced.
                return Array.AsReadOnly(new XFileObject[0]);
            }
            catch (InvalidOperationException)
            {
                // The product was lost since the job began.
                return Array.AsReadOnly(new XFileObject[0]);
            }
        }

        /// <summary>
        /// Uploads one mobile crash file and all X-files from the crash file path.
        /// </summary>
        /// <param name="state">Method needs a wait callback. Thisis not used.</param>
        internal void ReadAndUploadCrashFiles(object state)
        {
            // InitProduct turns a COM failure into InvalidOperationException. It is traced and
            // the job ends, as nothing on this pool thread would catch it.
            try
            {
                this.InitProduct();
            }
            catch (InvalidOperationException exception)
            {
                Tracer<CrashFilesManager>.WriteWarning(exception);
                return;
            }

            // Read crash files from product and store it to crash file path.
            ReadOnlyCollection<MobileCrashFile> mobileCrashFiles = this.ReadMobileCrashFilesFromProduct(this.crashFilePath);
            ReadOnlyCollection<XFileObject> xFilesList = this.ReadXFilesFromProduct(this.crashFilePath);
            List<CrashFileInfo> crashFileList = new List<CrashFileInfo>(mobileCrashFiles.Count + xFilesList.Count);

            if (mobileCrashFiles.Count > 0)
            {
                // The device copy is erased before any upload, so from here on the file in
                // crashFilePath is the only copy. The erase is skipped when the device held only
                // the first, discarded file, because the count is then zero.
                this.DeleteMobileCrashFilesFromProduct();
                crashFileList.AddRange(mobileCrashFiles.Select(mcf => new CrashFileInfo { Name = mcf.Name, FullName = mcf.FullName }));
            }
            else
            {
                Tracer<CrashFilesManager>.WriteInformation("Mobile crash files not found in the product.");
            }

            if (xFilesList.Count > 0)
            {
                this.DeleteXFilesFromProduct();
                crashFileList.AddRange(xFilesList.Select(xf => new CrashFileInfo { Name = xf.Name, FullName = xf.FullName }));
            }
            else
            {
                Tracer<CrashFilesManager>.WriteInformation("X-files not found in the product.");
            }

            // first, send all crash files that are on the phone
            if (crashFileList.Count > 0)
            {
                // A successful upload deletes its local file, so the directory pass that follows
                // sees only files that failed here or were left by earlier runs.
                this.UploadCrashFiles(crashFileList);
            }

            // second, send old crash files that might exist in crash files directory
            this.UploadCrashFilesFromDirectory(this.crashFilePath, new string[] { "*.bin", "*.xf" });
        }

        /// <summary>
        /// Reads Mobile crash file and all X-files from the phone and saves them into the crash file path.
        /// </summary>
        /// <param name="state">Method needs a wait callback. This is not used.</param>
        internal void ReadAndDeleteCrashFiles(object state)
        {
            try
            {
                this.InitProduct();
            }
            catch (InvalidOperationException exception)
            {
                Tracer<CrashFilesManager>.WriteWarning(exception);
                return;
            }

            ReadOnlyCollection<MobileCrashFile> mobileCrashFiles = this.ReadMobileCrashFilesFromProduct(this.crashFilePath);
            if (mobileCrashFiles.Count > 0)
            {
                this.DeleteMobileCrashFilesFromProduct();
            }

            ReadOnlyCollection<XFileObject> xFiles = this.ReadXFilesFromProduct(this.crashFilePath);
            // This flow never uploads. The files it saves stay in crashFilePath until a later
            // ReadAndUploadCrashFiles directory pass finds them with its filters.
            if (xFiles.Count > 0)
            {
                this.DeleteXFilesFromProduct();
            }
        }

        /// <summary>
        /// Deletes X-files from the product.
        /// </summary>
        internal void DeleteXFilesFromProduct()
        {
            try
            {
                Tracer<CrashFilesManager>.WriteInformation("Start deleting X-files from the product.");
                // A failed erase is only traced. Files already read are still uploaded, so they
                // may be read and sent again on the next run.
                this.product.ProductInformation.XFile.EraseXFiles();
                Tracer<CrashFilesManager>.WriteInformation("X-files deleted from the product.");
            }
            catch (COMException exception)
            {
                Tracer<CrashFilesManager>.WriteWarning(exception);
            }
        }

        /// <summary>
        /// Gets information about the client.
        /// </summary>
        /// <returns>Infromation about the client.</returns>
        private clientInfo GetClientInfo()
        {
            return new clientInfo()
            {
                ClientName = this.applicationInfo.ApplicationName,
                ClientVersion = this.applicationInfo.ApplicationVersion,
                Company = this.applicationInfo.CompanyName,
                LocalTime = DateTime.Now.ToLongDateString()
            };
        }

        /// <summary>
        /// Initializes product.
        /// </summary>
        /// <exception cref="InvalidOperationException">The exception is thrown when the Papi dll probleam was encountered.</exception>
        private void InitProduct()
        {
            try
            {
                // The product is fetched again on every call. Each entry point calls this first so
                // that later steps can use this.product.
                this.product = (IProduct7)this.papi.GetProduct();
            }
            catch (COMException exception)
            {
                throw new InvalidOperationException(Properties.Resources.InitProductError, exception);
            }
        }

        /// <summary>
        /// Reads Mobile Crash file from the product.
        /// </summary>
        /// <param name="savePath">Where to save mobile crash files.</param>
        /// <returns>Returns the Mobile crash files.</returns>
        private ReadOnlyCollection<MobileCrashFile> ReadMobileCrashFilesFromProduct(string savePath)
        {
             // create directory if does not exists.
            try
            {
                // Only COMException is caught below, so a failure to create the directory reaches
                // the caller.
                this.systemHelper.CreateDirectory(savePath);

                List<MobileCrashFile> mobileCrashFileList = new List<MobileCrashFile>();
                MobileCrashFiles mobileCrashFiles = this.product.ProductInformation.MobileCrash.ReadMobileCrashFiles(savePath);
                foreach (MobileCrashFile mc in mobileCrashFiles)
                {
                    mobileCrashFileList.Add(mc);
                    Tracer<CrashFilesManager>.WriteInformation("Crash file '" + savePath + "\\" + mc.Name + "' read and saved successfully.");
                }

                // remove first element - that is always stream-file
                if (mobileCrashFileList.Count > 0)
                {
                    // The dropped entry is also removed from disk. This keeps it out of the upload
                    // list and out of the later directory scan of the same path. An empty read
                    // leaves the list empty.
                    this.systemHelper.DeleteFile(mobileCrashFileList[0].FullName);
                    mobileCrashFileList.RemoveAt(0);
                }

                return mobileCrashFileList.AsReadOnly();
            }
            catch (COMException exception)
            {
                Tracer<CrashFilesManager>.WriteWarning(exception);
                return Array.AsReadOnly(new MobileCrashFile[0]);
            }
        }

        /// <summary>
        /// Deletes Mobile crash file from product.
        /// </summary>
        private void DeleteMobileCrashFilesFromProduct()
        {
            // Delete crash files from the product.
            try
            {
                Tracer<CrashFilesManager>.WriteInformation("Start deleting crash files from the product.");
                // As with X-files, a failed erase is only traced and does not stop the upload.
                this.product.ProductInformation.MobileCrash.EraseMobileCrashFiles();
                Tracer<CrashFilesManager>.WriteInformation("Mobile crash files deleted from the product.");
            }
            catch (COMException exception)
            {
                Tracer<CrashFilesManager>.WriteWarning(exception);
            }
        }

        /// <summary>
        /// Uploads crash file. Tries to connect to crash server, on success crash file are uploaded,
        /// then if operation succeded, they could be deleted, too. 
        /// </summary>
        /// <param name="crashFiles">Crash files to be uploaded.</param>
        private void UploadCrashFiles(IList<CrashFileInfo> crashFiles)
        {
            // get one upload URL for each crash file
            IList<string> serverCrashFileUrlList = this.GetUploadUrlListFromCrashFileServer(crashFiles.Count);
            if (serverCrashFileUrlList.Count == 0)
            {
                Tracer<CrashFilesManager>.WriteError("Unable to get URL server.");
            }

            // if requested number not equal to what has been received from server, nothing is uploaded
            if (serverCrashFileUrlList.Count != crashFiles.Count)
            {
                Tracer<CrashFilesManager>.WriteWarning("Upload URL count returned by the server is different than crash file count.");
                return;
            }

            for (int index = 0; index < crashFiles.Count; index++)
            {
                CrashFileInfo crashFile = crashFiles[index];
                // The pairing is by position. File i goes to URL i, so the server's order of URLs
                // must follow the request.
                this.UploadCrashFile(crashFile.Name, crashFile.FullName, serverCrashFileUrlList[index]);
            }
        }

        /// <summary>
        /// Uploads all crash files from the <paramref name="path"/> with extensions given in <paramref name="filters"/> array.
        /// </summary>
        /// <param name="path">Directory path.</param>
        /// <param name="filters">List of filters.</param>
        private void UploadCrashFilesFromDirectory(string path, params string[] filters)
        {
            // no verification is done if filter is OK 

            // build list of all files
            List<string> filesList = new List<string>();
            // A file matching more than one filter is added once per match.
            foreach (string filter in filters)
            {
                foreach (string crashFile in this.systemHelper.GetFiles(path, filter))
                {
                    filesList.Add(crashFile);
                }
            }

            // directory has no crash files
            if (filesList.Count <= 0)
            {
                return;
            }

            // get one upload URL for each crash file
            IList<string> serverCrashFileUrlList = this.GetUploadUrlListFromCrashFileServer(filesList.Count);
            if (serverCrashFileUrlList.Count == 0)
            {
                Tracer<CrashFilesManager>.WriteError("Unable to get URL server.");
            }

            // if requested number not equal to what has been received from server, nothing is uploaded
            if (serverCrashFileUrlList.Count != filesList.Count)
            {
                Tracer<CrashFilesManager>.WriteWarning("Upload URL count returned by the server is different than crash file count.");
                return;
            }

            for (int index = 0; index < filesList.Count; index++)
            {
                string fileName = Path.GetFileName(filesList[index]);
                this.UploadCrashFile(fileName, filesList[index], serverCrashFileUrlList[index]);
            }
        }

        /// <summary>
        /// Uploads crash file to the crash data server and if operation succeded deletes it. 
        /// </summary>
        /// <param name="fileName">Crash file name.</param>
        /// <param name="fullName">Crash file full path.</param>
        /// <param name="serverUrl">Crash file server URL.</param>
        private void UploadCrashFile(string fileName, string fullName, string serverUrl)
        {
            try
            {
                // prepare data
                MemoryStream dataStream = this.PrepareData(fileName, fullName);
                Tracer<CrashFilesManager>.WriteInformation(
                    "Start uploading the crash file {0}, size ({2}), to the server: {1}",
                    fileName,
                    serverUrl,
                    dataStream.Length);

                // The proxy is resolved again for every file, so a change to the selected proxy
                // applies from the next file on. Exceptions from ConvertToWebProxy are not caught
                // here.
                IWebProxy proxy = this.ConvertToWebProxy(this.selectedProxy.Proxy);
                Tracer<CrashFilesManager>.WriteInformation(
                    "Proxy server for crash file Uri {0} : ",
                    proxy != null ? proxy.GetProxy(new Uri(serverUrl)).ToString() : "(no proxy)");

                // The boundary named in this content type must match the "--AaB03x" delimiters
                // written by PrepareData. Change both together.
                this.systemHelper.CreateHttpRequest(serverUrl, "POST", "multipart/form-data, boundary=AaB03x", dataStream.Length, proxy);
                this.systemHelper.SendDataUsingHttpWebRequest(dataStream);

                // The local file is deleted only on status OK. Any other status returns early and
                // keeps the file for a later pass.
                using (HttpWebResponse response = this.systemHelper.GetHttpWebRequestResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        Tracer<CrashFilesManager>.WriteWarning("Upload of crash file '" + fileName + "' failed.");
                        return;
                    }
                }

                Tracer<CrashFilesManager>.WriteInformation("Upload of crash file '" + fileName + "' succeded.");
                
                this.systemHelper.DeleteFile(fullName);
            }
            catch (WebException exception)
            {
                Tracer<CrashFilesManager>.WriteWarning(exception);
            }
            catch (IOException exception)
            {
                // A file that can't be read is kept for a later pass, and the others still go.
                Tracer<CrashFilesManager>.WriteWarning(exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                Tracer<CrashFilesManager>.WriteWarning(exception);
            }
        }

        /// <summary>
        /// Gets the crash file upload server URL.
        /// </summary>
        /// <param name="crashFilesCount">The number of crash files that are ought to be uploaded to the crash file server.</param>
        /// <returns>String containing the crash file upload server URL.</returns>
        private List<string> GetUploadUrlListFromCrashFileServer(int crashFilesCount)
        {
            List<string> uploadUrlList = new List<string>();

            // Fetch Info about the client.
            try
            {
                Tracer<CrashFilesManager>.WriteInformation("Getting client info.");
                clientInfo client = this.GetClientInfo();

                // Fetch Info about the device.
                Tracer<CrashFilesManager>.WriteInformation("Getting device info.");
                deviceInfo dInfo = this.GetDeviceInfo(crashFilesCount);

                // Get the server Url.
                Tracer<CrashFilesManager>.WriteInformation("Getting crash file server Url.");
                // This replaces the loopback placeholder set in the service constructor. The using
                // block disposes the SOAP client after the single call.
                using (CrashFileService service = new CrashFileService() { Url = this.crashFileServerUrl })
                {
                    stringArray responseUrls = service.crashUpload(client, dInfo);
                    // Each returned element's text is one upload URL, kept in server order. If Any
                    // is null, the foreach throws and the catch below returns an empty list.
                    foreach (System.Xml.XmlElement xmlElement in responseUrls.Any)
                    {
                        uploadUrlList.Add(xmlElement.InnerText);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, whether a SOAP fault, a network error or a device read inside
                // GetDeviceInfo, comes back as an empty list. Callers treat that as a count
                // mismatch and upload nothing.
                Tracer<CrashFilesManager>.WriteWarning("Unable to get Upload Url List", e);
                return new List<string>();
            }

            return uploadUrlList;
        }

        /// <summary>
        /// Reads and returns device information from the device.
        /// </summary>
        /// <param name="crashFileCount">Number of crash files.</param>
        /// <returns>Returns <see cref="deviceInfo"/> instance.</returns>
        private deviceInfo GetDeviceInfo(int crashFileCount)
        {
            deviceInfo deviceInfo = new deviceInfo();
            this.product.ProductInformation.Rpc0.Refresh();
            deviceInfo.TypeDesignator = this.product.ProductInformation.Rpc0.ProductType;
            deviceInfo.Imei = this.product.ProductInformation.ProductInfo.ReadSerialNumber(EnumInfoSerialNumber.EnumInfoSerialNumberImei);
            // The server is asked for this many URLs, and both callers require exactly this count
            // back.
            deviceInfo.NbCrashes = crashFileCount;
            deviceInfo.LanguagePack = string.Empty;
            deviceInfo.SW = this.product.ProductInformation.ProductDetection.ProductDetectionInformation.SwVersion;
            deviceInfo.Variant = this.product.ProductInformation.ProductDetection.ProductDetectionInformation.ProductCode;

            return deviceInfo;
        }

        /// <summary>
        /// Prepares data for upload to the crash file server.
        /// </summary>
        /// <param name="fileName">Crash file name.</param>
        /// <param name="fullName">Crash file full path.</param>
        /// <returns>Memory data with all the data that has to be uploaded to the crash file server.</returns>
        private MemoryStream PrepareData(string fileName, string fullName)
        {
            MemoryStream dataStream = new MemoryStream();
            // The body has two parts, both named "crashfile". The first holds the text "0" and the
            // second holds the file bytes. Every header line ends in CRLF, and an empty CRLF line
            // separates headers from content. The boundary text must stay identical to the one in
            // the content type passed to CreateHttpRequest.
            byte[] tempData = Encoding.UTF8.GetBytes("--AaB03x\r\n");
            dataStream.Write(tempData, 0, tempData.Length);

            // hard to find in spec, but needed by the crash file server
            tempData = Encoding.UTF8.GetBytes("content-disposition: ");
            dataStream.Write(tempData, 0, tempData.Length);

            tempData = Encoding.UTF8.GetBytes("form-data; name=\"crashfile\"\r\n");
            dataStream.Write(tempData, 0, tempData.Length);
            tempData = Encoding.UTF8.GetBytes("\r\n");
            dataStream.Write(tempData, 0, tempData.Length);

            // X-bit
            tempData = Encoding.UTF8.GetBytes("0\r\n");
            dataStream.Write(tempData, 0, tempData.Length);
            tempData = Encoding.UTF8.GetBytes("--AaB03x\r\n");
            dataStream.Write(tempData, 0, tempData.Length);

            tempData = Encoding.UTF8.GetBytes("content-disposition: ");
            dataStream.Write(tempData, 0, tempData.Length);

            tempData = Encoding.UTF8.GetBytes("form-data; name=\"crashfile\"; filename=\"");
            dataStream.Write(tempData, 0, tempData.Length);
            // The file name is written between the quotes exactly as given.
            tempData = Encoding.UTF8.GetBytes(fileName);
            dataStream.Write(tempData, 0, tempData.Length);
            tempData = Encoding.UTF8.GetBytes("\"\r\n");
            dataStream.Write(tempData, 0, tempData.Length);

            tempData = Encoding.UTF8.GetBytes("Content-Transfer-Encoding: binary\r\n");
            dataStream.Write(tempData, 0, tempData.Length);
            tempData = Encoding.UTF8.GetBytes("\r\n");
            dataStream.Write(tempData, 0, tempData.Length);

            // The whole file is read into memory and copied again into the stream, so memory use
            // is about twice the file size.
            tempData = this.systemHelper.ReadAllBytesFromFile(fullName);

            dataStream.Write(tempData, 0, tempData.Length);

            tempData = Encoding.UTF8.GetBytes("\r\n");
            dataStream.Write(tempData, 0, tempData.Length);
            // The closing boundary "--AaB03x--" ends the body with no trailing CRLF. The fixed
            // text adds up to 187 bytes, so a file named "a.bin" holding 1000 bytes gives a
            // 1192-byte stream. That length is the one sent as the request length.
            tempData = Encoding.UTF8.GetBytes("--AaB03x--");
            dataStream.Write(tempData, 0, tempData.Length);

            return dataStream;
        }

        /// <summary>
        /// Converts the given <paramref name="proxy"/> to a <see cref="IWebProxy"/>.
        /// </summary>
        /// <param name="proxy">The proxy to convert.</param>
        /// <returns>The converted <see cref="IWebProxy"/>.</returns>
        private IWebProxy ConvertToWebProxy(IProxy proxy)
        {
            // proxy must not be null. Unknown proxy types throw rather than fall back to a direct
            // connection.
            switch (proxy.ProxyType)
            {
                case ProxyType.Automatic:
                    // This returns whatever the injected provider yields. With the importing
                    // constructor that is WebRequest.GetSystemWebProxy().
                    return this.defaultWebProxyProvider();
                case ProxyType.None:
                    return null;
                case ProxyType.Manual:
                    var manualProxy = proxy as ManualProxy;
                    if (manualProxy == null)
                    {
                        throw new InvalidOperationException("Invalid manual proxy");
                    }

                    // Credentials from the manual settings are always attached, and default
                    // credentials are never used.
                    return new WebProxy(manualProxy.Address, manualProxy.Port)
                    {
                        UseDefaultCredentials = false,
                        Credentials = new NetworkCredential(manualProxy.UserName, manualProxy.Password)
                    };
                default:
                    throw new NotSupportedException("Proxy type not supported");
            }
        }

        /// <summary>
        /// Crash file informations.
        /// </summary>
        private sealed class CrashFileInfo
        {
            /// <summary>
            /// Gets or sets Crash file name.
            /// </summary>
            public string Name { get; set; }
            
            /// <summary>
            /// Gets or sets Crash file fullname.
            /// </summary>
            public string FullName { get; set; }
        }
    }
}
