/*
 * Exposes two methods to script in the hosted page. NotifyUIFromJs hands a JSON message to the
 * MainPage singleton and returns nothing, while CallCSharpFromJs passes JSON to FunctionDispatcher
 * and returns its string reply. The COM-visible, AutoDispatch attributes let the browser call
 * these methods by late binding.
 */
using PriroNia.Model;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace PriroNia
{
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public class ObjectForScriptingHelper
    {
        public ObjectForScriptingHelper()
        {
        }

        public async void NotifyUIFromJs(string json)
        {
            PriroNia.ViewModel.MainPage.GetInstance().HandleNotifyUIFromJS(json);
        }

        public string CallCSharpFromJs(string json)
        {
            try
            {
                return FunctionDispatcher.GetInstance().CallCSharpFromJs(json);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "CallCSharpFromJs throws an exception, error info:" + e.ToString() + ",para:" + json);
            }
            // Reached only after an exception, which is logged, so the script receives null
            // instead of an error.
            return null;
        }
    }
}
