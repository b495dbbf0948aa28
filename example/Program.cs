// Does the host application's part, and no more: composes a MEF container from the plug-in and the
// stand-in host services in stubs/, and runs the job named on the command line.
namespace Example
{
    using System;
    using System.ComponentModel.Composition.Hosting;
    using Nokia.CareSuite.Applications;
    using Nokia.CareSuite.PlugIns.CrashFilesManager;

    public static class Program
    {
        public static int Main(string[] args)
        {
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(ICrashFilesManager).Assembly),
                new AssemblyCatalog(typeof(StandInHost).Assembly));
            using (var container = new CompositionContainer(catalog))
            {
                var manager = container.GetExportedValue<ICrashFilesManager>();
                switch (args.Length == 1 ? args[0] : string.Empty)
                {
                    case "upload":
                        manager.ReadAndUploadCrashFilesAsync();
                        break;
                    case "delete":
                        manager.ReadAndDeleteCrashFilesAsync();
                        break;
                    case "serial":
                        Console.WriteLine(manager.GetSerialNumber());
                        return 0;
                    default:
                        Console.Error.WriteLine("Usage: Example.exe upload|delete|serial");
                        return 2;
                }

                // The job runs on a pool thread and reports nothing; stay open as a host does.
                Console.WriteLine("Press Enter to exit.");
                Console.ReadLine();
                return 0;
            }
        }
    }
}
