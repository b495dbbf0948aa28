/*
 * Runs the crash file plug-in's jobs against local folders and a local Server, then checks where
 * the files end up. The constructor empties the phone, crash and upload folders. A test writes
 * random bytes with Put, starts the Server if it needs one, and runs a job in one of two ways:
 * through MEF via Compose, awaited by polling with WaitUntil, or through a CrashFilesManager built
 * with RecordingSystemHelper, which runs the work on the calling thread. Dispose stops the Server
 * to free its prefix. Parallel runs are off because every test empties the same folders and
 * listens on the same prefix.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Nokia.CareSuite.PlugIns.CrashFilesManager.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using CrashFileServer;
    using Nokia.CareSuite.Applications;
    using Nokia.CareSuite.Net.SelectedProxy;
    using Xunit;

    /// <summary>
    /// The jobs through the plug-in as the host joins it, then the rules they rest on. The phone,
    /// the crash file folder and the server's storage are folders named by App.config.
    /// </summary>
    public sealed class CrashFilesManagerTests : IDisposable
    {
        /// <summary>
        /// The test assembly's appSettings, read before any web service client exists: under the
        /// test host, Mono's client switches the configuration system to the host program's.
        /// </summary>
        private static readonly NameValueCollection Settings = ConfigurationManager.AppSettings;

        /// <summary>
        /// Relative settings resolve against the working directory, as they do when StandInHost
        /// checks PhoneFolder with Directory.Exists, so both name the same folder.
        /// </summary>
        private readonly string phone = Path.GetFullPath(Settings["PhoneFolder"]);

        private readonly string crashFolder = Path.GetFullPath(Settings["CrashFilePath"]);

        /// <summary>
        /// The Server's storage folder; the Server stores uploads under their own file names, so
        /// tests look them up by name.
        /// </summary>
        private readonly string uploads = Path.GetFullPath("uploads");

        /// <summary>
        /// Unseeded; the bytes only need to differ between files so that a swapped or truncated
        /// upload fails the byte comparison.
        /// </summary>
        private readonly Random random = new Random();

        /// <summary>
        /// Null until StartServer, which is why Dispose checks it.
        /// </summary>
        private Server server;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts from empty folders;
        /// deleting recursively first also clears whatever an earlier failed run left behind.
        /// </summary>
        public CrashFilesManagerTests()
        {
            foreach (string folder in new[] { this.phone, this.crashFolder, this.uploads })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }

                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// Closing the listener frees the prefix for the next test's Server and ends the Server's
        /// Serve loop.
        /// </summary>
        public void Dispose()
        {
            if (this.server != null)
            {
                this.server.Stop();
            }
        }

        [Fact]
        public void UploadSendsThePhonesCrashFilesThenTheFoldersOlderOnes()
        {
            this.StartServer();
            // Sorts first by name on the phone and is missing from expected, yet the phone and the
            // crash folder must both end empty: the test expects this first crash file to be taken
            // off the phone without being uploaded.
            this.Put(this.phone, "00stream.bin", 10);
            // Two crash files and an X-file from the phone, plus old.bin, already in the crash
            // folder; all four must reach the server.
            var expected = new Dictionary<string, byte[]>
            {
                { "crash1.bin", this.Put(this.phone, "crash1.bin", 3000) },
                { "crash2.bin", this.Put(this.phone, "crash2.bin", 500) },
                { "x1.xf", this.Put(this.phone, "x1.xf", 700) },
                { "old.bin", this.Put(this.crashFolder, "old.bin", 50) }
            };

            // The result is polled for below rather than asserted right after this call.
            Compose().ReadAndUploadCrashFilesAsync();

            // Done means the crash folder is empty again and the server stored exactly four files;
            // WaitUntil fails the test after 30 seconds otherwise.
            WaitUntil(() => Directory.GetFiles(this.crashFolder).Length == 0 && Directory.GetFiles(this.uploads).Length == expected.Count);
            foreach (var file in expected)
            {
                Assert.Equal(file.Value, File.ReadAllBytes(Path.Combine(this.uploads, file.Key)));
            }

            Assert.Empty(Directory.GetFiles(this.phone));
        }

        [Fact]
        public void DeleteMovesTheCrashFilesOffThePhoneWithoutUploading()
        {
            // Started so that any upload would be stored and caught by the last assertion.
            this.StartServer();
            this.Put(this.phone, "00stream.bin", 10);
            byte[] crash = this.Put(this.phone, "crash1.bin", 300);
            byte[] xfile = this.Put(this.phone, "x1.xf", 200);

            Compose().ReadAndDeleteCrashFilesAsync();

            // Two files means crash1.bin and x1.xf were kept in the crash folder, while
            // 00stream.bin was not.
            WaitUntil(() => Directory.GetFiles(this.phone).Length == 0 && Directory.GetFiles(this.crashFolder).Length == 2);
            Assert.Equal(crash, File.ReadAllBytes(Path.Combine(this.crashFolder, "crash1.bin")));
            Assert.Equal(xfile, File.ReadAllBytes(Path.Combine(this.crashFolder, "x1.xf")));
            Assert.Empty(Directory.GetFiles(this.uploads));
        }

        [Fact]
        public void SerialNumberIsThePhonesImei()
        {
            // The phone that StandInHost builds answers ReadSerialNumber with the PhoneImei
            // setting, so both sides read the same value.
            Assert.Equal(Settings["PhoneImei"], Compose().GetSerialNumber());
        }

        [Fact]
        public void CrashFileServiceGivesOneUploadUrlForEachCrashAsynchronously()
        {
            // Calls the service client directly against the Server, without the plug-in.
            this.StartServer();
            crashUploadCompletedEventArgs completed = null;
            using (var done = new ManualResetEventSlim())
            using (var service = new CrashFileService { Url = Settings["CrashFileServerUrl"] })
            {
                service.crashUploadCompleted += (sender, e) =>
                {
                    completed = e;
                    done.Set();
                };
                // The Server answers crashUpload with one fresh URL for each of NbCrashes, here
                // three.
                service.crashUploadAsync(new clientInfo(), new deviceInfo { NbCrashes = 3 });
                // The completed event is raised on another thread; a true result guarantees that
                // completed is set before it is read below.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }

            var urls = completed.Result.Any.Select(element => element.InnerText).ToList();
            // Each URL ends in a new GUID, so three distinct values are expected.
            Assert.Equal(3, urls.Distinct().Count());
            // The Server builds each URL from the prefix, then upload/, then the GUID.
            Assert.All(urls, url => Assert.StartsWith(Settings["CrashFileServerUrl"], url));
        }

        [Fact]
        public void UploadBodyIsMultipartWithTheFileAndItsLength()
        {
            this.StartServer();
            byte[] content = this.Put(this.crashFolder, "a.bin", 1000);
            // RecordingSystemHelper runs the job inline, so Data, ContentLength and the stored
            // file can be checked right after the call.
            var helper = new RecordingSystemHelper();
            var host = new StandInHost(Settings);

            // The last argument gives the proxy used for ProxyType.Automatic, as the proxy test
            // shows; null here.
            new CrashFilesManager(host, host, host, host, helper, () => null).ReadAndUploadCrashFilesAsync();

            // Boundary AaB03x. The Server's FindFilePart skips the first part, which names no
            // file, and stores the second under a.bin.
            byte[] expected = Encoding.UTF8.GetBytes(
                "--AaB03x\r\ncontent-disposition: form-data; name=\"crashfile\"\r\n\r\n0\r\n"
                + "--AaB03x\r\ncontent-disposition: form-data; name=\"crashfile\"; filename=\"a.bin\"\r\n"
                + "Content-Transfer-Encoding: binary\r\n\r\n")
                .Concat(content).Concat(Encoding.UTF8.GetBytes("\r\n--AaB03x--")).ToArray();
            // The first part is 65 bytes, the file part's boundary line and headers 115, the
            // content 1000 and the closing "\r\n--AaB03x--" 12, so 65 + 115 + 1000 + 12 = 1192,
            // the length of the body in Data.
            Assert.Equal(1192, helper.ContentLength);
            Assert.Equal(expected, helper.Data);
            // The Server stored exactly the file's bytes, so the body it parsed matches the
            // recorded one.
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(this.uploads, "a.bin")));
        }

        [Fact]
        public void EachProxyTypeGivesItsProxyAndAnInvalidManualProxyThrows()
        {
            this.StartServer();
            // Only its identity is checked: Assert.Same compares it with the proxy recorded for
            // Automatic.
            var automatic = new WebProxy("127.0.0.1", 9);
            // A copy of the appSettings, so that the manual proxy values and ProxyType can be set
            // without touching Settings.
            var settings = new NameValueCollection(Settings)
            {
                ["ProxyAddress"] = "127.0.0.1",
                ["ProxyPort"] = "9",
                ["ProxyUserName"] = "user",
                ["ProxyPassword"] = "secret"
            };
            var proxies = new Dictionary<ProxyType, IWebProxy>();
            foreach (ProxyType proxyType in Enum.GetValues(typeof(ProxyType)))
            {
                // Rewritten each round so the job has a file to send, and so makes a request whose
                // proxy gets recorded.
                this.Put(this.crashFolder, "a.bin", 10);
                settings["ProxyType"] = proxyType.ToString();
                var host = new StandInHost(settings);
                var helper = new RecordingSystemHelper();
                new CrashFilesManager(host, host, host, host, helper, () => automatic).ReadAndUploadCrashFilesAsync();
                proxies[proxyType] = helper.Proxy;
            }

            // With None, no proxy at all is passed to the request.
            Assert.Null(proxies[ProxyType.None]);
            Assert.Same(automatic, proxies[ProxyType.Automatic]);
            var manual = (WebProxy)proxies[ProxyType.Manual];
            Assert.Equal(new Uri("http://127.0.0.1:9/"), manual.Address);
            Assert.False(manual.UseDefaultCredentials);
            // The credentials must carry the ProxyUserName and ProxyPassword settings.
            var credential = manual.Credentials.GetCredential(manual.Address, "Basic");
            Assert.Equal("user", credential.UserName);
            Assert.Equal("secret", credential.Password);

            this.Put(this.crashFolder, "a.bin", 10);
            var standIn = new StandInHost(Settings);
            // InvalidManualProxy sits in the place where the other tests pass the host as
            // ISelectedProxy.
            var invalid = new CrashFilesManager(standIn, standIn, standIn, new InvalidManualProxy(), new RecordingSystemHelper(), () => automatic);
            // Because RecordingSystemHelper runs the work on this thread, the exception reaches
            // this caller.
            Assert.Throws<InvalidOperationException>(() => invalid.ReadAndUploadCrashFilesAsync());
        }

        [Fact]
        public void FilesStayWhenTheServerGivesNoUrlsOrRefusesTheUploadOrTheyCantBeRead()
        {
            // No Server is running yet, so the crashUpload call gets no answer.
            this.Put(this.phone, "00stream.bin", 10);
            this.Put(this.phone, "crash1.bin", 100);
            this.Put(this.crashFolder, "old.bin", 100);
            var host = new StandInHost(Settings);
            var noServer = new CrashFilesManager(host, host, host, host, new RecordingSystemHelper(), () => null);

            noServer.ReadAndUploadCrashFilesAsync();

            // The phone's crash file lands in the crash folder next to old.bin, and 00stream.bin
            // is not kept; GetFiles gives no set order, hence the sort.
            Assert.Equal(new[] { "crash1.bin", "old.bin" }, Directory.GetFiles(this.crashFolder).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Empty(Directory.GetFiles(this.phone));

            this.StartServer();
            // The suffix turns each issued URL into one the Server never handed out, such as
            // .../upload/GUID-unknown. It still starts with the upload path, so Upload answers it
            // with 404.
            var refused = new CrashFilesManager(host, host, host, host, new RecordingSystemHelper { UrlSuffix = "-unknown" }, () => null);

            refused.ReadAndUploadCrashFilesAsync();

            // A refused upload leaves both files in place and nothing stored.
            Assert.Equal(2, Directory.GetFiles(this.crashFolder).Length);
            Assert.Empty(Directory.GetFiles(this.uploads));

            // FileShare.None makes old.bin unreadable to the job; the job runs inline inside the
            // using, so the lock holds for all of it.
            using (new FileStream(Path.Combine(this.crashFolder, "old.bin"), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                new CrashFilesManager(host, host, host, host, new RecordingSystemHelper(), () => null).ReadAndUploadCrashFilesAsync();
            }

            // Only the readable crash1.bin is uploaded and removed; old.bin stays for a later job.
            Assert.Equal(new[] { "old.bin" }, Directory.GetFiles(this.crashFolder).Select(Path.GetFileName));
            Assert.Equal(new[] { "crash1.bin" }, Directory.GetFiles(this.uploads).Select(Path.GetFileName));
        }

        [Fact]
        public void SerialNumberIsEmptyWhenTheReadFailsAndNoProductThrowsOrEndsTheJobs()
        {
            // An empty PhoneImei makes the phone's serial read throw COMException; GetSerialNumber
            // is expected to give an empty string instead.
            var noImei = new StandInHost(new NameValueCollection(Settings) { ["PhoneImei"] = string.Empty });
            Assert.Equal(string.Empty, new CrashFilesManager(noImei, noImei, noImei, noImei).GetSerialNumber());

            // A PhoneFolder that does not exist makes StandInHost.GetProduct throw COMException;
            // the test expects InvalidOperationException from GetSerialNumber.
            var noPhone = new StandInHost(new NameValueCollection(Settings) { ["PhoneFolder"] = Path.Combine(this.phone, "missing") });
            Assert.Throws<InvalidOperationException>(() => new CrashFilesManager(noPhone, noPhone, noPhone, noPhone).GetSerialNumber());

            // With the same missing phone, both jobs must return without throwing and leave the
            // crash folder empty.
            var jobs = new CrashFilesManager(noPhone, noPhone, noPhone, noPhone, new RecordingSystemHelper(), () => null);
            jobs.ReadAndUploadCrashFilesAsync();
            jobs.ReadAndDeleteCrashFilesAsync();
            Assert.Empty(Directory.GetFiles(this.crashFolder));
        }

        /// <summary>
        /// Joins the plug-in and the stand-in host services through MEF as the host does.
        /// </summary>
        private static ICrashFilesManager Compose()
        {
            // The host part is added as a ready instance built from Settings. If its assembly were
            // catalogued as in the example program, MEF would create it with the parameterless
            // constructor, which reads ConfigurationManager.AppSettings at that later moment.
            var container = new CompositionContainer(new AssemblyCatalog(typeof(ICrashFilesManager).Assembly));
            container.ComposeParts(new StandInHost(Settings));
            return container.GetExportedValue<ICrashFilesManager>();
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Polls every 50 ms for up to 30 seconds. The final Assert evaluates the condition
            // once more, so a timeout fails the test while a condition met at the deadline still
            // passes.
            var timeout = DateTime.UtcNow.AddSeconds(30);
            while (!condition() && DateTime.UtcNow < timeout)
            {
                Thread.Sleep(50);
            }

            Assert.True(condition());
        }

        private void StartServer()
        {
            // Listens on the configured prefix and stores into uploads; Start creates the folder
            // and serves requests on a background thread.
            this.server = new Server(Settings["CrashFileServerUrl"], this.uploads);
            this.server.Start();
        }

        /// <summary>
        /// Overwrites any file of the same name and returns the bytes written, for later
        /// comparison.
        /// </summary>
        private byte[] Put(string folder, string name, int length)
        {
            var content = new byte[length];
            this.random.NextBytes(content);
            File.WriteAllBytes(Path.Combine(folder, name), content);
            return content;
        }

        /// <summary>
        /// A manual proxy selection that is not a ManualProxy.
        /// </summary>
        private sealed class InvalidManualProxy : ISelectedProxy, IProxy
        {
            public IProxy Proxy
            {
                // The object is both the selection and the proxy it yields.
                get { return this; }
            }

            public ProxyType ProxyType
            {
                get { return ProxyType.Manual; }
            }
        }

        /// <summary>
        /// The real SystemHelper that runs queued work at once and records the last request.
        /// </summary>
        private sealed class RecordingSystemHelper : ISystemHelper
        {
            /// <summary>
            /// Does the real file and HTTP work; the members below forward to it, changing only the
            /// URL and keeping copies.
            /// </summary>
            private readonly SystemHelper system = new SystemHelper();

            public string UrlSuffix { get; set; } = string.Empty;

            public IWebProxy Proxy { get; private set; }

            public long ContentLength { get; private set; }

            public byte[] Data { get; private set; }

            public byte[] ReadAllBytesFromFile(string path)
            {
                return this.system.ReadAllBytesFromFile(path);
            }

            public void DeleteFile(string path)
            {
                this.system.DeleteFile(path);
            }

            public void CreateDirectory(string path)
            {
                this.system.CreateDirectory(path);
            }

            public void CreateHttpRequest(string requestUriString, string method, string contentType, long contentLength, IWebProxy proxy)
            {
                // Recorded before forwarding, so the values are kept even if creating or sending
                // the request fails.
                this.Proxy = proxy;
                this.ContentLength = contentLength;
                this.system.CreateHttpRequest(requestUriString + this.UrlSuffix, method, contentType, contentLength, proxy);
            }

            public void SendDataUsingHttpWebRequest(MemoryStream data)
            {
                // MemoryStream.ToArray copies the whole stream, whatever its position.
                this.Data = data.ToArray();
                this.system.SendDataUsingHttpWebRequest(data);
            }

            public HttpWebResponse GetHttpWebRequestResponse()
            {
                return this.system.GetHttpWebRequestResponse();
            }

            public void QueueUserWorkItem(WaitCallback waitCallback)
            {
                // Runs the job with null state on the thread that queued it, so the job finishes
                // inside that call and any exception it lets out reaches that caller.
                waitCallback(null);
            }

            public IEnumerable<string> GetFiles(string path, string filter)
            {
                return this.system.GetFiles(path, filter);
            }
        }
    }
}
