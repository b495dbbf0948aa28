// Replacement for the crash file server, which can't be had here: a console program that answers
// CrashFileService's crashUpload call with one new upload URL for each crash file asked for, each
// good for one upload, and stores the file posted to such a URL in a folder.
// Usage: CrashFileServer.exe URL-PREFIX STORAGE-FOLDER, e.g. http://127.0.0.1:8080/ uploads
namespace CrashFileServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Security;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml;

    /// <summary>
    /// Answers the SOAP call crashUpload and the uploads to the URLs it hands out.
    /// </summary>
    public sealed class Server
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private const string ServiceNamespace = "http://babel-upload.example";

        private readonly HttpListener listener = new HttpListener();

        private readonly string prefix;

        private readonly string storageFolder;

        private readonly string uploadPath;

        /// <summary>
        /// Paths of the upload URLs handed out and not used yet.
        /// </summary>
        private readonly HashSet<string> issuedPaths = new HashSet<string>();

        public Server(string prefix, string storageFolder)
        {
            this.prefix = prefix;
            this.storageFolder = storageFolder;
            this.uploadPath = new Uri(prefix).AbsolutePath + "upload/";
            this.listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: CrashFileServer.exe URL-PREFIX STORAGE-FOLDER");
                Environment.Exit(2);
            }

            new Server(args[0], args[1]).Start();
            Console.WriteLine("Listening on {0}, storing uploads in {1}. Ctrl+C stops.", args[0], Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            Directory.CreateDirectory(this.storageFolder);
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            this.listener.Close();
        }

        private static byte[] Envelope(string body)
        {
            return Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNamespace + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
        }

        private static int IndexOf(byte[] data, byte[] value, int start)
        {
            for (int i = start; i <= data.Length - value.Length; i++)
            {
                int j = 0;
                while (j < value.Length && data[i + j] == value[j])
                {
                    j++;
                }

                if (j == value.Length)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds the part of a multipart body whose headers name a file.
        /// </summary>
        private static bool FindFilePart(byte[] body, string contentType, out string fileName, out byte[] content)
        {
            fileName = null;
            content = null;
            Match boundary = Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";,]+)", RegexOptions.IgnoreCase);
            if (!boundary.Success)
            {
                return false;
            }

            // Each delimiter follows a CRLF but the first, so a CRLF is put in front of the body.
            byte[] newLine = Encoding.ASCII.GetBytes("\r\n");
            byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary.Groups[1].Value.Trim());
            byte[] data = new byte[body.Length + 2];
            newLine.CopyTo(data, 0);
            body.CopyTo(data, 2);

            int next = IndexOf(data, delimiter, 0);
            while (next >= 0)
            {
                int lineEnd = IndexOf(data, newLine, next + delimiter.Length);
                next = lineEnd < 0 ? -1 : IndexOf(data, delimiter, lineEnd);
                if (next < 0)
                {
                    return false;
                }

                int headersEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), lineEnd);
                if (headersEnd >= 0 && headersEnd < next)
                {
                    string headers = Encoding.UTF8.GetString(data, lineEnd, headersEnd - lineEnd);
                    Match name = Regex.Match(headers, "filename=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                    if (name.Success)
                    {
                        fileName = name.Groups[1].Value;
                        content = new byte[next - headersEnd - 4];
                        Array.Copy(data, headersEnd + 4, content, 0, content.Length);
                        return true;
                    }
                }
            }

            return false;
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception) when (!this.listener.IsListening)
                {
                    return;
                }

                this.Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            string path = context.Request.Url.AbsolutePath;
            byte[] reply = new byte[0];
            string detail;
            int status = path.StartsWith(this.uploadPath, StringComparison.Ordinal)
                ? this.Upload(path, context.Request.ContentType, body.ToArray(), out detail)
                : this.CrashUpload(body.ToArray(), out reply, out detail);

            Console.WriteLine("{0} {1} -> {2} {3}", context.Request.HttpMethod, path, status, detail);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Answers crashUpload with as many new upload URLs as the DeviceInfo's NbCrashes, or a SOAP fault.
        /// </summary>
        private int CrashUpload(byte[] body, out byte[] reply, out string detail)
        {
            int count;
            try
            {
                var document = new XmlDocument();
                document.Load(new MemoryStream(body));
                var names = new XmlNamespaceManager(document.NameTable);
                names.AddNamespace("soap", SoapNamespace);
                names.AddNamespace("service", ServiceNamespace);
                XmlNode crashes = document.SelectSingleNode("/soap:Envelope/soap:Body/service:crashUpload/DeviceInfo/NbCrashes", names);
                if (crashes == null)
                {
                    throw new FormatException("The request is not a crashUpload call with DeviceInfo/NbCrashes.");
                }

                count = int.Parse(crashes.InnerText, CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                detail = "SOAP fault: " + exception.Message;
                reply = Envelope("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(exception.Message) + "</faultstring></soap:Fault>");
                return 500;
            }

            var urls = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                string url = this.prefix + "upload/" + Guid.NewGuid().ToString("N");
                this.issuedPaths.Add(new Uri(url).AbsolutePath);
                urls.Append("<url>").Append(SecurityElement.Escape(url)).Append("</url>");
            }

            detail = "crashUpload: " + count + " upload URLs";
            reply = Envelope("<service:crashUploadResponse xmlns:service=\"" + ServiceNamespace + "\"><crashUploadReturn>" + urls + "</crashUploadReturn></service:crashUploadResponse>");
            return 200;
        }

        /// <summary>
        /// Stores the file part of a multipart body posted to an upload URL that was handed out and not used.
        /// </summary>
        private int Upload(string path, string contentType, byte[] body, out string detail)
        {
            string fileName;
            byte[] content;
            if (!this.issuedPaths.Contains(path))
            {
                detail = "unknown or used upload URL";
                return 404;
            }

            if (!FindFilePart(body, contentType, out fileName, out content))
            {
                detail = "no file part";
                return 400;
            }

            fileName = Path.GetFileName(fileName);
            File.WriteAllBytes(Path.Combine(this.storageFolder, fileName), content);
            this.issuedPaths.Remove(path);
            detail = "stored " + fileName + " (" + content.Length + " bytes)";
            return 200;
        }
    }
}
