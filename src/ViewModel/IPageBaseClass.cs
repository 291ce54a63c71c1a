/*
 * Base for the page handlers. callFunction logs the incoming message, parses its evt into an
 * OwnWindowsNotify value and dispatches to one of five handlers; the virtual ones do nothing
 * unless a page overrides them. Replies go out through the shared main page. Registration is
 * answered here for every page by matching the requested names against that page's lRegisterList.
 */
using System;
using System.Collections.Generic;
using Evritra.Modern.Utilities.Services.Logging;

namespace PriroNia.ViewModel
{
    public abstract class IPageBaseClass
    {
        /// <summary>
        /// Used as the page's key in the main page's map, so each derived constructor sets a
        /// distinct value; a duplicate makes Dictionary.Add throw there.
        /// </summary>
        public string className = string.Empty;
        /// <summary>
        /// Control names this page agrees to register. An empty list makes RegisterEvent send
        /// nothing.
        /// </summary>
        protected List<string> lRegisterList = new List<string>();
        public void callFunction(InteractionProtocolInUI protocol)
        {
            //logfile: callfunction is called
            Logger.Log(Logger.LogSeverity.Info, "callFunction was called, class name:" + this.className);
            Logger.Log(Logger.LogSeverity.Info, "the value of para:page (" + protocol.page +
                                                     ")\r\n" +
                                                     " name(" + protocol.name +
                                                     ")\r\n" +
                                                     " type(" + protocol.type +
                                                     ")\r\n" +
                                                     " id(" + protocol.id +
                                                     ")\r\n" +
                                                     " evt(" + protocol.evt +
                                                     ")\r\n" +
                                                     " callback(" + protocol.callback +
                                                     ")\r\n" +
                                                     " value(" + protocol.value +
                                                     ")\r\n" +
                                                     " status(" + protocol.status);
            // Enum.Parse is case-sensitive and throws on an empty or unknown evt, so such a
            // message raises an exception out of callFunction. A numeric string parses even when
            // no member matches, and then no case runs.
            switch ((OwnWindowsNotify)Enum.Parse(typeof(OwnWindowsNotify), protocol.evt))
            {
                case OwnWindowsNotify.Clicked:
                    {
                        OnClicked(protocol);
                        break;
                    }
                case OwnWindowsNotify.NotifyRegister:
                    {
                        RegisterEvent(protocol);
                        break;
                    }
                case OwnWindowsNotify.Download:
                    {
                        OnDownload(protocol);
                        break;
                    }
                case OwnWindowsNotify.Cancel:
                    {
                        OnCancel(protocol);
                        break;
                    }
                case OwnWindowsNotify.Create:
                    {
                        OnCreate(protocol);
                        break;
                    }
            }
        }

        public virtual void OnCreate(InteractionProtocolInUI protocol)
        {
        }
        public virtual void OnCancel(InteractionProtocolInUI protocol)
        {
        }
        public void SendNotifyUIToJS(InteractionProtocolInUI protocol)
        {
            MainPage.GetInstance().SendNotifyUIToJS(protocol);
        }


        public virtual void OnDownload(InteractionProtocolInUI protocol)
        {
            //base class when there are not overrided do nothing, Will be overrided by derived class
        }
        public virtual void OnClicked(InteractionProtocolInUI protocol)
        {
            //base class when there are not overrided do nothing, Will be overrided by derived class
        }

        /// <summary>
        /// value is a comma list of requested names, and each one found in lRegisterList is echoed
        /// back in request order. Spaces are not trimmed and duplicates are kept: "a,next,b,next"
        /// against [next] replies "next,next". No match sends nothing.
        /// </summary>
        public virtual void RegisterEvent(InteractionProtocolInUI protocol)
        {
            if (lRegisterList.Count > 0)
            {
                string[] request = protocol.value.Split(',');
                List<string> registed = new List<string>();

                foreach (string reques in request)
                {
                    foreach (string register in lRegisterList)
                    {
                        if (reques == register)
                        {
                            registed.Add(register);
                        }
                    }
                }

                if (registed.Count > 0)
                {
                    // The same protocol object is reused for the reply, so its request value and
                    // event are overwritten.
                    protocol.value = String.Join(",", registed.ToArray());
                    //callback js register_callback
                    protocol.evt = Constants.EVENT_UINAME_TOJS_REGISTER;
                    MainPage.GetInstance().SendNotifyUIToJS(protocol);
                }
            }
        }
    }
}
