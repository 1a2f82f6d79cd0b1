using System;
using System.Collections.Generic;
using EditorHost;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Unity;

namespace Example
{
    /// <summary>
    /// Does the editor host's part: builds the container, fills in a function from the command line,
    /// asks one set provider for its values and prints them.
    /// Usage: Example.exe SERVICE FUNCTION[:FLAG,FLAG] [NAME=VALUE[,VALUE...]]... [--typed TEXT] [--cell REF=TEXT]...
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Example.exe SERVICE FUNCTION[:FLAG,FLAG] [NAME=VALUE[,VALUE...]]... [--typed TEXT] [--cell REF=TEXT]...");
                return 2;
            }
            var container = HostWiring.CreateContainer();
            var parameters = new List<string>();
            string typed = null;
            for (var i = 2; i < args.Length; i++)
            {
                if (args[i] == "--typed")
                    typed = args[++i];
                else if (args[i] == "--cell")
                {
                    var cell = args[++i].Split(new[] {'='}, 2);
                    container.Resolve<Worksheet>().Cells[cell[0]] = cell[1];
                }
                else
                    parameters.Add(args[i]);
            }
            var service = container.Resolve<IStandardSetProviderAsyncService>(args[0]);
            var functionData = HostWiring.CreateFunctionData(args[1], parameters, typed);
            foreach (var kdt in HostWiring.GetValuesOfSet(service, functionData))
            {
                if (kdt.Header != null)
                    Console.WriteLine($"[{kdt.Header}]");
                Console.WriteLine($"{kdt.Key}\t{kdt.Description}");
            }
            return 0;
        }
    }
}
