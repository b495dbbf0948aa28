// Stand-in for the phone and its device API behind IProduct7; a device can't be had here. A folder
// plays the phone: its *.bin files are its mobile crash files, in name order, and its *.xf files
// its X-files. IMEI, product type, SW version and product code come from settings; a read whose
// setting is empty throws COMException, as a failed read on the device does.
namespace Nokia.ProductApi.Product
{
    using System.Collections.Specialized;
    using Nokia.ProductApi.ProductInformation;

    public interface IProduct7
    {
        PhoneInformation ProductInformation { get; }
    }

    public sealed class StandInPhone : IProduct7
    {
        public StandInPhone(string folder, NameValueCollection settings)
        {
            this.ProductInformation = new PhoneInformation(folder, settings);
        }

        public PhoneInformation ProductInformation { get; private set; }
    }
}

namespace Nokia.ProductApi.ProductInformation
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    public enum EnumInfoSerialNumber
    {
        EnumInfoSerialNumberImei
    }

    public sealed class XFileObject
    {
        public string Name { get; set; }

        public string FullName { get; set; }
    }

    public sealed class XFileObjects : Collection<XFileObject>
    {
    }

    public sealed class MobileCrashFile
    {
        public string Name { get; set; }

        public string FullName { get; set; }
    }

    public sealed class MobileCrashFiles : Collection<MobileCrashFile>
    {
    }

    /// <summary>
    /// The information parts of the phone.
    /// </summary>
    public sealed class PhoneInformation
    {
        public PhoneInformation(string folder, NameValueCollection settings)
        {
            this.Rpc0 = new Rpc0(settings);
            this.ProductInfo = new ProductInfo(settings);
            this.XFile = new XFile(folder);
            this.MobileCrash = new MobileCrash(folder);
            this.ProductDetection = new ProductDetection(settings);
        }

        public Rpc0 Rpc0 { get; private set; }

        public ProductInfo ProductInfo { get; private set; }

        public XFile XFile { get; private set; }

        public MobileCrash MobileCrash { get; private set; }

        public ProductDetection ProductDetection { get; private set; }

        /// <exception cref="COMException">The setting is empty.</exception>
        internal static string Read(NameValueCollection settings, string name)
        {
            string value = settings[name];
            if (string.IsNullOrEmpty(value))
            {
                throw new COMException("Reading " + name + " from the phone failed.");
            }

            return value;
        }

        /// <summary>
        /// Copies the phone folder's files that match the pattern, in name order, into savePath.
        /// </summary>
        /// <returns>The full paths of the copies.</returns>
        internal static IEnumerable<string> Copy(string folder, string pattern, string savePath)
        {
            foreach (string file in Directory.GetFiles(folder, pattern).OrderBy(f => f, System.StringComparer.Ordinal))
            {
                string copy = Path.GetFullPath(Path.Combine(savePath, Path.GetFileName(file)));
                File.Copy(file, copy, true);
                yield return copy;
            }
        }

        internal static void Erase(string folder, string pattern)
        {
            foreach (string file in Directory.GetFiles(folder, pattern))
            {
                File.Delete(file);
            }
        }
    }

    public sealed class Rpc0
    {
        private readonly NameValueCollection settings;

        internal Rpc0(NameValueCollection settings)
        {
            this.settings = settings;
        }

        public string ProductType { get; private set; }

        public void Refresh()
        {
            this.ProductType = PhoneInformation.Read(this.settings, "PhoneProductType");
        }
    }

    public sealed class ProductInfo
    {
        private readonly NameValueCollection settings;

        internal ProductInfo(NameValueCollection settings)
        {
            this.settings = settings;
        }

        public string ReadSerialNumber(EnumInfoSerialNumber serialNumber)
        {
            return PhoneInformation.Read(this.settings, "PhoneImei");
        }
    }

    public sealed class ProductDetection
    {
        internal ProductDetection(NameValueCollection settings)
        {
            this.ProductDetectionInformation = new ProductDetectionInformation(settings);
        }

        public ProductDetectionInformation ProductDetectionInformation { get; private set; }
    }

    public sealed class ProductDetectionInformation
    {
        private readonly NameValueCollection settings;

        internal ProductDetectionInformation(NameValueCollection settings)
        {
            this.settings = settings;
        }

        public string SwVersion
        {
            get { return PhoneInformation.Read(this.settings, "PhoneSwVersion"); }
        }

        public string ProductCode
        {
            get { return PhoneInformation.Read(this.settings, "PhoneProductCode"); }
        }
    }

    public sealed class XFile
    {
        private readonly string folder;

        internal XFile(string folder)
        {
            this.folder = folder;
        }

        public XFileObjects ReadXFiles(string savePath)
        {
            var files = new XFileObjects();
            foreach (string copy in PhoneInformation.Copy(this.folder, "*.xf", savePath))
            {
                files.Add(new XFileObject { Name = Path.GetFileName(copy), FullName = copy });
            }

            return files;
        }

        public void EraseXFiles()
        {
            PhoneInformation.Erase(this.folder, "*.xf");
        }
    }

    public sealed class MobileCrash
    {
        private readonly string folder;

        internal MobileCrash(string folder)
        {
            this.folder = folder;
        }

        public MobileCrashFiles ReadMobileCrashFiles(string savePath)
        {
            var files = new MobileCrashFiles();
            foreach (string copy in PhoneInformation.Copy(this.folder, "*.bin", savePath))
            {
                files.Add(new MobileCrashFile { Name = Path.GetFileName(copy), FullName = copy });
            }

            return files;
        }

        public void EraseMobileCrashFiles()
        {
            PhoneInformation.Erase(this.folder, "*.bin");
        }
    }
}
