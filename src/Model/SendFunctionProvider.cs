/*
 * Reports metrics requested from JavaScript: the call reads a type from
 * protocol.parameters.paramLogic and posts a page view, item value or error event through the
 * shared MetricsFactory instance. Any exception is logged, and every call returns an empty string.
 */
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Services;
using System;

namespace PriroNia.Model
{
    public class SendFunctionProvider : IFunctionProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendFunctionProvider"/> class.
        /// </summary>
        public SendFunctionProvider()
            : base()
        {
            mClassName = Constants.SEND_FUNCTION_PROVIDER_CLASS_NAME;
        }

        // for metric send
        /// <summary>
        /// Calls the c sharp from JavaScript.
        /// </summary>
        /// <param name="protocol">Protocol string</param>
        /// <returns>empty string</returns>
        public override string CallCSharpFromJs(dynamic protocol)
        {

            try
            {
                // Members of the dynamic protocol are resolved at run time, so an exception thrown
                // while reading them is caught and logged below.
                var type = protocol.parameters.paramLogic.type;
                // With no type, nothing is posted and the method still returns an empty string.
                if (type != null)
                {
                    // Types are matched against the enum member names as text, so the JavaScript
                    // side must send those names exactly.
                    if (type == MetricsName.LaunchMethodAppPageView.ToString())
                    {
                        // post app page view
                        string timestamp = GetOOBEDateTime.GetTimeSinceOOBE();
                        // The page view also carries a timestamp from
                        // GetOOBEDateTime.GetTimeSinceOOBE.
                        MetricsFactory.GetInstance().PostAppPageViewEventEx(type, protocol.parameters.paramLogic.name, timestamp, protocol.parameters.paramLogic.context);
                    }
                    else if (type == MetricsName.LaunchMethodAppItemValue.ToString())
                    {
                        // post app item value
                        MetricsFactory.GetInstance().PostAppItemValueEventEx(type, protocol.parameters.paramLogic.page, protocol.parameters.paramLogic.name, protocol.parameters.paramLogic.value);
                    }
                    else if (type == MetricsName.LaunchMethodLogError.ToString())
                    {
                        // For error events, name holds the module and value the error code, both
                        // converted to strings for the typed call.
                        string moduleName = Convert.ToString(protocol.parameters.paramLogic.name);
                        string errorCode = Convert.ToString(protocol.parameters.paramLogic.value);
                        MetricsFactory.GetInstance().PostLogErrorEvent(errorCode, moduleName, false);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "CallCSharpFromJs method throws an exception, error:" + ex.Message);
            }
            // The caller gets an empty string back whether the post succeeded, the type was
            // unknown or an exception was caught.
            return string.Empty;
        }

        private async void SendMetric(object protocolLogic)
        {          
        }
    }
}
