using System;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ZALLETIA.CrimeAnalyst.Geoprocessing.GeoprocessingFactory;

namespace ArcMapHost
{
    /// <summary>The geoprocessing host's part for one tool: the function from the factory, its
    /// parameters filled with the values given in order, IsLicensed, Validate, Execute, messages.</summary>
    internal static class GPHost
    {
        public static int Run(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ArcMapHost --gp <tool name> <value>...");
                return 2;
            }
            Host.Setup();
            IGPFunctionFactory factory = new CAGPFunctionFactory();
            IGPFunction function = factory.GetFunction(args[0]);
            if (function == null)
            {
                Console.Error.WriteLine("No tool named " + args[0]);
                return 2;
            }
            IArray parameters = function.ParameterInfo;
            for (int i = 0; i < parameters.Count && i + 1 < args.Length; i++)
            {
                IGPParameter parameter = (IGPParameter)parameters.get_Element(i);
                ((IGPParameterEdit)parameter).Value = parameter.DataType.CreateValue(args[i + 1]);
            }
            if (!function.IsLicensed())
            {
                Console.WriteLine(function.DisplayName + ": the tool is not licensed.");
                return 3;
            }
            IGPEnvironmentManager environment = new GPEnvironmentManagerClass();
            IGPMessages messages = function.Validate(parameters, true, environment);
            if (!Failed(messages))
            {
                messages = new GPMessagesClass();
                function.Execute(parameters, new CancelTrackerClass(), environment, messages);
            }
            for (int i = 0; i < messages.Count; i++)
            {
                IGPMessage message = messages.GetMessage(i);
                Console.WriteLine(message.Type + ": " + message.Description);
            }
            return Failed(messages) ? 1 : 0;
        }

        private static bool Failed(IGPMessages messages)
        {
            return Enumerable.Range(0, messages.Count).Any(i => messages.GetMessage(i).IsError());
        }
    }
}
