// Stand-in for the host application that loads the plug-in; the host can't be had here. It holds
// the host's types that the plug-in uses, a tracer that writes to the console, and StandInHost,
// which exports the services that the host hands in through MEF, read from application settings.
namespace Nokia.CareSuite.Applications
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel.Composition;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using Nokia.CareSuite.Net.SelectedProxy;
    using Nokia.CareSuite.Preferences;
    using Nokia.CareSuite.ProductAdaptation;
    using Nokia.ProductApi.Product;

    /// <summary>
    /// Information about the running application.
    /// </summary>
    public interface IApplicationInfo
    {
        string ApplicationName { get; }

        string ApplicationVersion { get; }

        string CompanyName { get; }
    }

    /// <summary>
    /// The host's services, read from the settings given, by default the running program's appSettings.
    /// </summary>
    [Export(typeof(IApplicationInfo))]
    [Export(typeof(ISelectedProxy))]
    [Export(typeof(IPreferences))]
    [Export(typeof(IPapi))]
    public sealed class StandInHost : IApplicationInfo, ISelectedProxy, IPreferences, IPreferenceAccessor, IPapi
    {
        private readonly NameValueCollection settings;

        public StandInHost()
            : this(ConfigurationManager.AppSettings)
        {
        }

        public StandInHost(NameValueCollection settings)
        {
            this.settings = settings;
        }

        public string ApplicationName
        {
            get { return this.settings["ApplicationName"]; }
        }

        public string ApplicationVersion
        {
            get { return this.settings["ApplicationVersion"]; }
        }

        public string CompanyName
        {
            get { return this.settings["CompanyName"]; }
        }

        public IProxy Proxy
        {
            get
            {
                var proxyType = (ProxyType)Enum.Parse(typeof(ProxyType), this.settings["ProxyType"]);
                if (proxyType != ProxyType.Manual)
                {
                    return new SelectedProxy { ProxyType = proxyType };
                }

                return new ManualProxy
                {
                    Address = this.settings["ProxyAddress"],
                    Port = int.Parse(this.settings["ProxyPort"], CultureInfo.InvariantCulture),
                    UserName = this.settings["ProxyUserName"],
                    Password = this.settings["ProxyPassword"]
                };
            }
        }

        public IPreferenceAccessor GetApplicationPreferenceAccessor()
        {
            return this;
        }

        public T Read<T>(string name)
        {
            return (T)Convert.ChangeType(this.settings[name], typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the connected phone: the folder that the PhoneFolder setting names.
        /// </summary>
        /// <exception cref="COMException">No phone is connected.</exception>
        public object GetProduct()
        {
            string folder = this.settings["PhoneFolder"];
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                throw new COMException("No phone is connected.");
            }

            return new StandInPhone(folder, this.settings);
        }

        /// <summary>
        /// A proxy selection that carries no settings of its own.
        /// </summary>
        private sealed class SelectedProxy : IProxy
        {
            public ProxyType ProxyType { get; set; }
        }
    }
}

namespace Nokia.CareSuite.Diagnostics
{
    using System;

    /// <summary>
    /// Writes one line to the console for each call: level, T's name, text.
    /// </summary>
    public static class Tracer<T>
    {
        public static void WriteInformation(string format, params object[] args)
        {
            Write("Information", string.Format(format, args));
        }

        public static void WriteWarning(string message)
        {
            Write("Warning", message);
        }

        public static void WriteWarning(Exception exception)
        {
            Write("Warning", exception.GetType().Name + ": " + exception.Message);
        }

        public static void WriteWarning(string message, Exception exception)
        {
            Write("Warning", message + ": " + exception.GetType().Name + ": " + exception.Message);
        }

        public static void WriteError(string message)
        {
            Write("Error", message);
        }

        private static void Write(string level, string text)
        {
            Console.WriteLine("{0} {1}: {2}", level, typeof(T).Name, text);
        }
    }
}

namespace Nokia.CareSuite.Net.SelectedProxy
{
    public enum ProxyType
    {
        None,
        Automatic,
        Manual
    }

    public interface IProxy
    {
        ProxyType ProxyType { get; }
    }

    /// <summary>
    /// The proxy that the user selected.
    /// </summary>
    public interface ISelectedProxy
    {
        IProxy Proxy { get; }
    }

    public sealed class ManualProxy : IProxy
    {
        public ProxyType ProxyType
        {
            get { return ProxyType.Manual; }
        }

        public string Address { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}

namespace Nokia.CareSuite.Preferences
{
    public interface IPreferences
    {
        IPreferenceAccessor GetApplicationPreferenceAccessor();
    }

    public interface IPreferenceAccessor
    {
        T Read<T>(string name);
    }
}

namespace Nokia.CareSuite.ProductAdaptation
{
    /// <summary>
    /// Access to the connected product.
    /// </summary>
    public interface IPapi
    {
        object GetProduct();
    }
}
