/*
 * Puts file, directory, HTTP and thread-pool calls behind one internal interface so that callers
 * can swap them out. The HTTP members share state: CreateHttpRequest must run before
 * SendDataUsingHttpWebRequest and GetHttpWebRequestResponse.
 */
namespace Nokia.CareSuite.PlugIns.CrashFilesManager
{
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading;
    internal interface ISystemHelper
    {
        byte[] ReadAllBytesFromFile(string path);
        void DeleteFile(string path);
        void CreateDirectory(string path);
        void CreateHttpRequest(string requestUriString, string method, string contentType, long contentLength, IWebProxy proxy);
        void SendDataUsingHttpWebRequest(MemoryStream data);
        HttpWebResponse GetHttpWebRequestResponse();
        void QueueUserWorkItem(WaitCallback waitCallback);
        IEnumerable<string> GetFiles(string path, string filter);
    }
}
