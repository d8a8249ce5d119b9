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
    public static class GPHost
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
            IArray parameters = Fill(function, args.Skip(1).ToArray());
            if (!function.IsLicensed())
            {
                Console.WriteLine(function.DisplayName + ": the tool is not licensed.");
                return 3;
            }
            return Run(function, parameters, Environments(factory));
        }

        /// <summary>Validate (a null message list fails it), Execute when it validates, the messages
        /// printed; the exit code.</summary>
        public static int Run(IGPFunction function, IArray parameters, IGPEnvironmentManager environment)
        {
            IGPMessages messages = function.Validate(parameters, true, environment);
            if (messages == null)
            {
                Console.WriteLine(function.DisplayName + ": the tool did not validate.");
                return 1;
            }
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

        /// <summary>The function's parameters with the given texts as their values, in order ("#" keeps
        /// a parameter's own value); a value given counts as altered, as one typed in does.</summary>
        public static IArray Fill(IGPFunction function, params string[] values)
        {
            IArray parameters = function.ParameterInfo;
            for (int i = 0; i < parameters.Count && i < values.Length; i++)
            {
                IGPParameterEdit parameter = (IGPParameterEdit)parameters.get_Element(i);
                if (values[i] == "#") continue;
                parameter.Value = parameter.DataType.CreateValue(values[i]);
                parameter.Altered = true;
            }
            return parameters;
        }

        /// <summary>The environments of a run: the geoprocessor's own, and those the factory adds.</summary>
        public static GPEnvironmentManagerClass Environments(IGPFunctionFactory factory)
        {
            GPEnvironmentManagerClass environment = new GPEnvironmentManagerClass();
            IEnumGPEnvironment environments = factory.GetFunctionEnvironments();
            for (IGPEnvironment e = environments.Next(); e != null; e = environments.Next()) environment.AddEnvironment(e);
            return environment;
        }

        private static bool Failed(IGPMessages messages)
        {
            return Enumerable.Range(0, messages.Count).Any(i => messages.GetMessage(i).IsError());
        }
    }
}
