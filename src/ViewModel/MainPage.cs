using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helpers = PriroNia.ViewModel.PriroNiaHelp;
using Constants = PriroNia.Constants;
using Evritra.Modern.Utilities.Services.Logging;

namespace PriroNia.ViewModel
{
    public delegate void OnUnitTestMethod(InteractionProtocolInUI protocol);
    public class MainPage
    {
        /// <summary>
        /// callback interface for ut case
        /// </summary>
        public event OnUnitTestMethod OnUnitTestEntry;

        /// <summary>
        /// Lazily created by GetInstance with double-checked locking on mLock.
        /// </summary>
        private static MainPage mInstance = null;
        private static readonly object mLock = new object();
        private static MainWindow _mainWindowsPointer = null;
        /// <summary>
        /// Static, so the current page is shared by every instance. The constructor overwrites it
        /// with the saved page when one exists.
        /// </summary>
        private static string mCurrentPage = Constants.PAGES_NAME_STARTUPPAGE;
        /// <summary>
        /// Resolves the application main window on first use and caches it. It stays null if the
        /// main window is not yet a MainWindow, so later calls try again.
        /// </summary>
        private static MainWindow mainWindowsPointer
        {
            get
            {
                try
                {
                    if (_mainWindowsPointer == null)
                    {
                        _mainWindowsPointer = (MainWindow)System.Windows.Application.Current.MainWindow;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(Logger.LogSeverity.Error, "Can not get the MainWindow pointer, err info: " + ex.ToString());
                }
                return _mainWindowsPointer;
            }
        }
        /// <summary>
        /// singleton implementation
        /// </summary>
        /// <returns></returns>
        public static MainPage GetInstance()
        {
            if (mInstance == null)
            {
                lock (mLock)
                {
                    if (mInstance == null)
                    {
                        // The constructor registers all pages and reads user settings, so it runs
                        // only once under the lock.
                        mInstance = new MainPage();
                    }
                }
            }
            return mInstance;
        }

        //only one class has and use map ,so don't use lock
        private Dictionary<string, IPageBaseClass> mMapBaseClass = new Dictionary<string, IPageBaseClass>();

        /// <summary>
        /// Each page is keyed by its className, and Add throws on a duplicate key, so no two pages
        /// may share a name.
        /// </summary>
        public MainPage()
        {
            AddNewPage(new AllDonePage());
            AddNewPage(new AppsForYouPage());
            AddNewPage(new DropBoxPage());
            AddNewPage(new EvritraIDPage());
            AddNewPage(new MigrationPage());
            AddNewPage(new VantagePage());
            AddNewPage(new PremiumCarePage());
            AddNewPage(new WelcomePage());

            //load the current page from the user settings and save it to the static variable mCurrentPage in the MainPage.
            var page = Evritra.WelcomeApp.Shared.Help.PriroNiaUserSettings.GetInstance().GetCurrentPage();
            if (!string.IsNullOrEmpty(page))
            {
                mCurrentPage = page;
            }
        }

        private void AddNewPage(IPageBaseClass baseClass)
        {
            // Pages are routed by the "page" field of incoming protocols, which must equal this
            // className.
            mMapBaseClass.Add(baseClass.className, baseClass);
        }

        //These two functions is same in principle
        public async void HandleNotifyUIFromJS(string Json)
        {
            // Bad, empty or null JSON, or a message without a page, matches no entry, so it is
            // silently dropped.
            InteractionProtocolInUI protocol = GetStructFromJson(Json);

            if (protocol?.page != null && mMapBaseClass.ContainsKey(protocol.page))
            {
                mMapBaseClass[protocol.page].callFunction(protocol);
            }
        }

        public async void HandleNotifyUIFromJS(InteractionProtocolInUI protocol)
        {
            if (protocol?.page != null && mMapBaseClass.ContainsKey(protocol.page))
            {
                mMapBaseClass[protocol.page].callFunction(protocol);
            }
        }

        /// <summary>
        /// Serializes the protocol and hands it to the page script on the UI thread. Callers may be
        /// on worker threads.
        /// </summary>
        public async void SendNotifyUIToJS(InteractionProtocolInUI protocol)
        {
            try
            {
                //for Ut test case
                if (OnUnitTestEntry != null)
                {
                    // The test hook receives the protocol before it is sent, on the caller's
                    // thread.
                    OnUnitTestEntry(protocol);
                }

                //change struct to json
                String json = Newtonsoft.Json.JsonConvert.SerializeObject(protocol);

                //send notify to js
                //this function can only be called on the ui thread.
                mainWindowsPointer.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke blocks the calling thread until the UI thread has run
                    // this.
                    mainWindowsPointer.NotifyUIFromCSharp(json);
                });

            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "the method SendNotifyUIToJS throw an exception, err info: " + ex.ToString());
            }
        }

        public async void SendNotifyUIToJS(String json)
        {
            try
            {
                //send notify to js
                mainWindowsPointer.Dispatcher.Invoke(() =>
                {
                    mainWindowsPointer.NotifyUIFromCSharp(json);
                });
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "the method SendNotifyUIToJS throw an exception, err info: " + ex.ToString());
            }
        }

        /// <summary>
        /// change Json to InteractionProtocolInUI
        /// </summary>
        /// <param name="Json">a json string </param>
        /// <returns></returns>
        private InteractionProtocolInUI GetStructFromJson(string Json)
        {

            try
            {
                if (!string.IsNullOrEmpty(Json))
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<InteractionProtocolInUI>(Json);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "the method GetStructFromJson throw an exception, err info: " + ex.ToString());
            }
            // The fallback instance has all fields empty; the JSON literal null still gives null.
            return new InteractionProtocolInUI();
        }
        /// <summary>
        /// This function sets current window's content.
        /// we know Carousel part and All Done part often switch. Current To show which page.
        /// </summary>
        /// <param name="pageName">The parameter value is specified class</param>
        public void SetCurrentPage(string pageName)
        {
            MainPage.mCurrentPage = pageName;
        }

        /// <summary>
        /// Be call when need to return the current view.
        /// </summary>
        /// <returns></returns>
        public string GetCurrentPage()
        {
            return MainPage.mCurrentPage;
        }
        /// <summary>
        /// Save current page before close welcome app. Then when open next time can go to this page again.
        /// </summary>
        public void SaveCurrentPage()
        {
            // Persists only what SetCurrentPage last stored. The constructor reads this value back
            // on the next start.
            Evritra.WelcomeApp.Shared.Help.PriroNiaUserSettings.GetInstance().SetCurrentPage(MainPage.mCurrentPage);
        }

        /// <summary>
        /// Be call when user click close button of PriroNia
        /// </summary>
        public void CloseWindow()
        {
            if (mainWindowsPointer != null)
            {
                mainWindowsPointer.Dispatcher.Invoke(new Action(delegate
                {
                    // Flags the close as real; the window presumably treats other closes
                    // differently.
                    mainWindowsPointer.mRealClose = true;
                    mainWindowsPointer.Close();
                }));
            }
        }
        /// <summary>
        /// Start the process elevated to run the uninstall task
        /// </summary>
        private bool ExecuteAsAdmin(string exePath, string args)
        {
            try
            {
                // ShellExecute with the "runas" verb asks for elevation, so a UAC prompt appears.
                var proc = new System.Diagnostics.Process
                {
                    StartInfo =
                    {
                        FileName = exePath,
                        UseShellExecute = true,
                        Verb = "runas",
                        Arguments = args
                    }
                };
                return proc.Start();
            }
            catch (Exception ex)
            {
                // Declining the UAC prompt also throws here, so a refused elevation just returns
                // false.
                Logger.Log(Logger.LogSeverity.Info, "An error occur when startting prironia with uninstall task: {0}", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Start uninstall task
        /// </summary>
        public void StartUninstallTask()
        {
            //start process to uninstall
            System.Threading.Tasks.Task.Run(() =>
            {
                // Relaunches this same executable with "/uninstall", elevated. The window closes
                // only if the process started.
                var exePath = System.Reflection.Assembly.GetExecutingAssembly().Location.ToString();

                //start to uninstall welcome app and close current window
                if (ExecuteAsAdmin(exePath, "/uninstall"))
                    CloseWindow();
            });
        }
    }
}
