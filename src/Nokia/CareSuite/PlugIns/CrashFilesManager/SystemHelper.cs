/*
 * Passes each ISystemHelper call straight to File, Directory, WebRequest or ThreadPool, keeping
 * only the current HTTP request between calls.
 */
namespace Nokia.CareSuite.PlugIns.CrashFilesManager
{
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading;
    internal sealed class SystemHelper : ISystemHelper
    {
        /// <summary>
        /// Set by CreateHttpRequest and used by the send and response methods, so calling those
        /// first throws a NullReferenceException; each new CreateHttpRequest replaces it.
        /// </summary>
        private HttpWebRequest httpWebRequest;

        #region Implementation of ISystemHelper
        public byte[] ReadAllBytesFromFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void CreateHttpRequest(string requestUriString, string method, string contentType, long contentLength, IWebProxy proxy)
        {
            httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUriString);
            httpWebRequest.Method = method;
            httpWebRequest.ContentType = contentType;
            httpWebRequest.ContentLength = contentLength;
            httpWebRequest.Proxy = proxy;
        }

        public void SendDataUsingHttpWebRequest(MemoryStream data)
        {
            // The contentLength given to CreateHttpRequest must equal data.Length, or
            // HttpWebRequest throws when the body is written or the stream is closed.
            using (var dataStream = httpWebRequest.GetRequestStream())
            {
                data.Position = 0;

                // ToArray copies the whole stream whatever its Position, so every byte is written.
                dataStream.Write(data.ToArray(), 0, (int)data.Length);
            }
        }

        public HttpWebResponse GetHttpWebRequestResponse()
        {
            return (HttpWebResponse)httpWebRequest.GetResponse();
        }

        public void QueueUserWorkItem(WaitCallback waitCallback)
        {
            ThreadPool.QueueUserWorkItem(waitCallback);
        }

        public IEnumerable<string> GetFiles(string path, string filter)
        {
            // Searches only the top directory with the wildcard filter and throws if path does not
            // exist.
            return Directory.GetFiles(path, filter);
        }
        #endregion
    }
}
