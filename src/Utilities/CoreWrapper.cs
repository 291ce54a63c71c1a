/*
 * Exposes a set of static entry points that all share one shape: each takes a dictionary of named
 * dynamic arguments, picks out the values it needs and forwards them to the matching static method
 * on Core. Arguments are read with the dictionary indexer, so a missing key throws instead of
 * giving null; the null checks only catch keys that are present with a null value. Structured
 * arguments, such as metrics or app lists, are copied field by field into Metrics or AppInfo
 * objects, and each non-null field becomes its ToString text. Methods that only perform an action
 * return null, while queries return Core's result, so every result fits the common object return
 * type. Open is the one method that does not call Core; it raises the OnOpen event instead.
 */
using Evritra.Modern.ImController.WelcomeService;
using Evritra.WelcomeApp.Protocols;
using System;
using System.Collections.Generic;

namespace PriroNia.Utilities
{
    public static class CoreWrapper
    {
        /// <summary>
        /// Raised by Open with the category and data values, which handlers receive as strings.
        /// </summary>
        public static event Action<string, string> OnOpen;

        /// <summary>
        /// Returns null on every path, and raises OnOpen only when both category and data are
        /// non-null and at least one handler is attached.
        /// </summary>
        public static object Open(Dictionary<string, dynamic> param)
        {
            // Both values are dynamic, so the OnOpen call binds at run time against its (string,
            // string) signature; a value that cannot convert to string fails at that point, not at
            // compile time.
            var category = param["category"];
            var data = param["data"];
            if (category == null || data == null)
            {
                return null;
            }
            OnOpen?.Invoke(category, data);
            return null;
        }

        public static object GetMachineInfo(Dictionary<string, dynamic> param)
        {
            // Query methods like this ignore param entirely and return Core's result unchanged, so
            // param may hold anything, including nothing.
            return Core.GetMachineInfo();
        }

        public static object SendMetrics(Dictionary<string, dynamic> param)
        {
            var data = param["data"];
            if (data == null)
            {
                return null;
            }

            Metrics m = new Metrics();
            // Each of the five fields is converted independently: a null member stays null and
            // anything else becomes its ToString text, so a numeric value of 3 reaches Core as
            // "3".
            m.Page = (data.page == null) ? null : data.page.ToString();
            m.Name = (data.name == null) ? null : data.name.ToString();
            m.Type = (data.type == null) ? null : data.type.ToString();
            m.Value = (data.value == null) ? null : data.value.ToString();
            m.Context = (data.context == null) ? null : data.context.ToString();
            Core.SendMetrics(m);

            return null;
        }

        public static object IsNetworkConnected(Dictionary<string, dynamic> param)
        {
            return Core.IsNetworkConnected();
        }

        public static object GetWarrantyAvailabe(Dictionary<string, dynamic> param)
        {
            return Core.GetWarrantyAvailabe();
        }

        /// <summary>
        /// Builds one AppInfo per element of appList, carrying guid and token, and hands Core the
        /// whole list in one call; an empty appList still reaches Core, as an empty list.
        /// </summary>
        public static object DownloadAndInstallApps(Dictionary<string, dynamic> param)
        {
            var appList = param["appList"];
            if (appList == null)
            {
                return null;
            }
            List<AppInfo> apps = new List<AppInfo>();
            // appList is enumerated dynamically, so it must be enumerable at run time, and guid
            // and token are read from each item by runtime member access.
            foreach (var item in appList)
            {
                AppInfo a = new AppInfo();
                a.guid = (item.guid == null) ? null : item.guid.ToString();
                a.token = (item.token == null) ? null : item.token.ToString();
                apps.Add(a);
            }
            Core.DownloadAndInstallApps(apps);
            return null;
        }

        public static object DownloadAndInstall(Dictionary<string, dynamic> param)
        {
            var app = param["app"];
            // eventName is not checked and is forwarded even when null; only a null app stops the
            // call.
            var eventName = param["eventName"];
            if (app == null) {
                return null;
            }

            AppInfo a = new AppInfo();
            a.guid = (app.guid == null) ? null : app.guid.ToString();
            a.token = (app.token == null) ? null : app.token.ToString();

            Core.DownloadAndInstall(a, eventName);
            return null;
        }

        public static object IsShortcutLinkExists(Dictionary<string, dynamic> param)
        {
            var appId = param["appId"];
            if (appId == null) {
                // The early exit returns false rather than null, so this query still yields a
                // boolean when appId is null.
                return false;
            }

            return Core.IsShortcutLinkExists(appId);
        }

        public static object CreateWebLink(Dictionary<string, dynamic> param)
        {
            var appList = param["appList"];
            if (appList == null)
            {
                return null;
            }
            List<AppInfo> apps = new List<AppInfo>();
            foreach (var item in appList)
            {
                AppInfo a = new AppInfo();
                // Unlike DownloadAndInstallApps, only guid is copied, so token on each AppInfo
                // keeps its default value.
                a.guid = (item.guid == null) ? null : item.guid.ToString();
                apps.Add(a);
            }
            Core.CreateWebLink(apps);
            return null;
        }

        public static object GetDropboxControlKey(Dictionary<string, dynamic> param)
        {
            // A null key value passes through the null-conditional ToString as null, so Core
            // receives null instead of this method returning early.
            return Core.GetDropboxControlKey(param["key"]?.ToString());
        }

        public static object GetAppInstallState(Dictionary<string, dynamic> param)
        {
            // Converting to text first means both a null value and an empty string end the call
            // before Core is reached.
            var appId = param["appId"]?.ToString();
            if (string.IsNullOrEmpty(appId)) {
                return null;
            }
            return Core.GetAppInstallState(appId);
        }

        public static object IsWarrantyCheckboxShow(Dictionary<string, dynamic> param)
        {
            return Core.IsWarrantyCheckboxShow();
        }

        public static object IsSupportPinBatteryGaugePackage(Dictionary<string, dynamic> param)
        {
            return Core.IsSupportPinBatteryGaugePackage();
        }

        public static object IsNewWindows(Dictionary<string, dynamic> param)
        {
            return Core.IsNewWindows();
        }

        public static object SetRunOnce(Dictionary<string, dynamic> param)
        {
            // Action-only calls like this return null once Core returns, since there is no result
            // to report.
            Core.SetRunOnce();
            return null;
        }

        public static object CreateWarrantyShortcut(Dictionary<string, dynamic> param)
        {
            Core.CreateWarrantyShortcut();
            return null;
        }

        public static object CreateLegionGameShopShortcut(Dictionary<string, dynamic> param)
        {
            var url = param["url"]?.ToString();
            if (string.IsNullOrEmpty(url)) {
                return null;
            }

            Core.CreateLegionGameShopShortcut(url);
            return null;
        }

        public static object SaveHasShownMicrosoftEdge(Dictionary<string, dynamic> param)
        {
            var hasShownEdge = param["hasShownEdge"];
            // No check here: whatever is stored under hasShownEdge, including null, goes straight
            // to Core.
            Core.SaveHasShownMicrosoftEdge(hasShownEdge);
            return null;
        }

        public static object GetOption(Dictionary<string, dynamic> param)
        {
            var option = param["option"]?.ToString();
            if (string.IsNullOrEmpty(option)) {
                return null;
            }

            return Core.GetOption(option);
        }

        public static object SetMetrics(Dictionary<string, dynamic> param)
        {
            var enable = param["enable"];
            if (enable == null) {
                return null;
            }

            // enable is passed as a dynamic value, so the Core overload is chosen at run time from
            // its actual type; create and action below are forwarded the same way.
            Core.SetMetrics(enable);
            return null;
        }

        public static object CreateOrRemoveToolbar(Dictionary<string, dynamic> param)
        {
            var create = param["create"];
            if (create == null) {
                return null;
            }

            Core.CreateOrRemoveToolbar(create);
            return null;
        }

        public static object OperateWindow(Dictionary<string, dynamic> param)
        {
            var action = param["action"];
            if (action == null) {
                return null;
            }

            Core.OperateWindow(action);
            return null;
        }

        public static object GetSubscriptionInfo(Dictionary<string, dynamic> param)
        {
            return Core.GetSubscriptionInfo();
        }

        public static object IsModernPreloadSupported(Dictionary<string, dynamic> param)
        {
            return Core.IsModernPreloadSupported();
        }

        public static object RemoveFreFromStartMenu(Dictionary<string, dynamic> param)
        {
            Core.RemoveFreFromStartMenu();
            return null;
        }

        public static object GetAdPolicyState(Dictionary<string, dynamic> param)
        {
            return Core.GetAdPolicyState();
        }

        public static object GetCurrentPage(Dictionary<string, dynamic> param)
        {
            return Core.GetCurrentPage();
        }

        public static object SetCurrentPage(Dictionary<string, dynamic> param)
        {
            var currentPage = param["currentPage"];
            // string.IsNullOrEmpty is called with a dynamic argument, so the value must be a
            // string or null at run time; null and the empty string both skip Core.
            // RegisterMcAfee, SetSegment and CheckAppInstall follow the same rule.
            if (string.IsNullOrEmpty(currentPage)) {
                return null;
            }

            Core.SetCurrentPage(currentPage);
            return null;
        }

        public static object GetVantageVersion(Dictionary<string, dynamic> param)
        {
            return Core.GetVantageVersion();
        }

        public static object GetEvritraIdState(Dictionary<string, dynamic> param)
        {
            return Core.GetEvritraIdState();
        }

        public static object ShowEvritraIdDialog(Dictionary<string, dynamic> param)
        {
            Core.ShowEvritraIdDialog();
            return null;
        }

        public static object UninstallFre(Dictionary<string, dynamic> param)
        {
            Core.UninstallFre();
            return null;
        }

        public static object OpenMicrosoftEdgeInFre(Dictionary<string, dynamic> param)
        {
            return Core.OpenMicrosoftEdgeInFre();
        }

        public static object IsMcAfeeRegistered(Dictionary<string, dynamic> param)
        {
            return Core.IsMcAfeeRegistered();
        }

        public static object IsMcAfeeSupported(Dictionary<string, dynamic> param)
        {
            return Core.IsMcAfeeSupported();
        }

        public static object IsSkipMcAfee(Dictionary<string, dynamic> param)
        {
            return Core.IsSkipMcAfee();
        }

        public static object RegisterMcAfee(Dictionary<string, dynamic> param)
        {
            var email = param["email"];
            if (string.IsNullOrEmpty(email)) {
                return null;
            }

            Core.RegisterMcAfee(email);
            return null;
        }

        public static object SetSegment(Dictionary<string, dynamic> param)
        {
            var segment = param["segment"];
            if (string.IsNullOrEmpty(segment)) {
                return null;
            }

            Core.SetSegment(segment);
            return null;
        }

        public static object GetSegment(Dictionary<string, dynamic> param)
        {
            return Core.GetSegment();
        }

        public static object CheckAppInstall(Dictionary<string, dynamic> param)
        {
            var packagename = param["packagename"];
            if (string.IsNullOrEmpty(packagename)) {
                // An empty or null package name gives false instead of null, so the early exit
                // still yields a boolean.
                return false;
            }

            return Core.CheckAppInstall(packagename);
        }

        public static object LaunchFilter(Dictionary<string, dynamic> param)
        {
            // The public name LaunchFilter forwards to a Core method with a different name,
            // LaunchWelcomerFilter.
            return Core.LaunchWelcomerFilter();
        }

        public static object SetLaunchAfterUpdate(Dictionary<string, dynamic> param)
        {
            var isAutoLaunch = param["isAutoLaunch"];
            // isAutoLaunch is forwarded unchecked, so a null value reaches Core as it is.
            Core.SetLaunchAfterUpdate(isAutoLaunch);
            return null;
        }
    }
}
