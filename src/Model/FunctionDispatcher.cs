using System.Collections.Generic;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PriroNia.Model
{
    /// <summary>
    /// Routes a page call to the provider whose class name belongs to the call's operation, for
    /// example "Get" to GetFunctionProvider. An operation without a provider answers an empty string.
    /// </summary>
    public class FunctionDispatcher
    {
        private static readonly FunctionDispatcher instance = new FunctionDispatcher();

        private readonly Dictionary<string, string> providerNames = new Dictionary<string, string>
        {
            { Constants.OPERATION_NAME_GET, Constants.GET_FUNCTION_PROVIDER_CLASS_NAME },
            { Constants.OPERATION_NAME_SET, Constants.SET_FUNCTION_PROVIDER_CLASS_NAME },
            { Constants.OPERATION_NAME_SEND, Constants.SEND_FUNCTION_PROVIDER_CLASS_NAME },
            { Constants.OPERATION_NAME_DOWNLOAD, Constants.DOWNLOAD_FUNCTION_PROVIDER_CLASS_NAME },
            { Constants.OPERATION_NAME_DO, Constants.DO_FUNCTION_PROVIDER_CLASS_NAME },
        };

        private readonly List<IFunctionProviderBase> providers = new List<IFunctionProviderBase>
        {
            new GetFunctionProvider(),
            new SendFunctionProvider(),
        };

        public static FunctionDispatcher GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The JSON is read into ExpandoObjects with plain CLR values, so the providers reach its
        /// members dynamically and compare its leaves as strings.
        /// </summary>
        public string CallCSharpFromJs(string json)
        {
            dynamic protocol = JsonConvert.DeserializeObject<ExpandoObject>(json, new ExpandoObjectConverter());
            string operation = protocol.operation;
            string className;
            if (operation != null && providerNames.TryGetValue(operation, out className))
            {
                var provider = providers.Find(p => p.mClassName == className);
                if (provider != null)
                {
                    return provider.CallCSharpFromJs(protocol);
                }
            }
            return string.Empty;
        }
    }
}
