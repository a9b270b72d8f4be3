/*
 * Reads application settings by key and turns them into typed answers for the rest of the service.
 * Every accessor goes through GetSetting, which checks appSettings first and then the
 * NameValueCollection in the bravoro section, so a key present in both resolves to appSettings.
 * Most boolean accessors fall into two groups: opt-in ones that are true only for the exact,
 * case-sensitive text true, and opt-out ones that are false only for the exact text false, so any
 * other spelling gives the default. This class keeps no copy of the values it reads. The
 * EnableFormCodes flag and the session-stored web adapter credentials are the only state written
 * here.
 */
namespace BravoRo.Service.Util {
    using System;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Collections.Specialized;
    using System.Web.UI.WebControls;
    using System.Configuration;
    using BravoRo.Service.Entity;
    using BravoRo.Service.XPath;

    public class ConfigUtil {
        /// <summary>
        /// Process-wide flag, default true, held in memory only. It is not read from configuration,
        /// and whatever sets it changes the value for every caller.
        /// </summary>
        private static bool _EnableFormCodes = true;
        public static bool EnableFormCodes {
            get {
                return _EnableFormCodes;
            }
            set {
                _EnableFormCodes = value;
            }
        }

        /// <summary>
        /// Opt-in: a missing key or any text other than exactly true, such as True or 1, gives
        /// false.
        /// </summary>
        public static bool CentrePrintableVersion() {
            string strValue = GetSetting("BravoRo.Service.CentrePrintableVersion");
            if(strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool HideBlankImageBlockInPrintableVersion() {
            string strValue = GetSetting("BravoRo.Service.HideBlankImageBlockInPrintableVersion");
            if(strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }
                
        public static bool TRPageBreakInsideAvoidInPrintableVersion() {
            string strValue = GetSetting("BravoRo.Service.TRPageBreakInsideAvoidInPrintableVersion");
            if(strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Falls back to the MessageUtil text when the setting is missing or empty, so an empty
        /// value cannot blank the menu.
        /// </summary>
        public static string PrintableVersionMenuText() {
            string strValue = GetSetting("BravoRo.Service.PrintableVersionMenuText");
            if (strValue == null || strValue.Length <= 0) {
                strValue = MessageUtil.PrintableVersion();
            }
            return strValue;
        }

        /// <summary>
        /// Unlike the opt-in settings, this defaults to on. A missing key gives true, but any
        /// present value other than exactly true, including an empty string, gives false.
        /// </summary>
        public static bool EnabledServerControl() {
            string strValue = GetSetting("BravoRo.Service.ServerControl");
            if (strValue == null) {
                return true;
            }
            if (strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the raw setting or null; no path resolution is done here.
        /// </summary>
        public static string InlineFilePath() {
            string strValue = GetSetting("BravoRo.Service.InlineFilePath");
            return strValue;
        }

        public static string ResourceFilePath() {
            string strValue = GetSetting("BravoRo.Service.ResourceFilePath");
            return strValue;
        }

        /// <summary>
        /// Splits on commas without trimming or changing case, so "exe, bat" yields "exe" and "
        /// bat" with its leading space. A missing key gives null rather than an empty array, and an
        /// empty value gives one empty entry.
        /// </summary>
        public static string[] DeniedUploadFileTypes() {
            string strValue = GetSetting("BravoRo.Service.DeniedUploadFileTypes");
            if(strValue == null) {
                return null;
            }
            return strValue.Split(',');
        }

        public static bool IsBrowserQuick() {
            string strValue = GetSetting("BravoRo.Service.BrowserQuick");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

              
        /// <summary>
        /// Submitting counts as valid unless either ValidSubmit or ValidSave is exactly false.
        /// ValidSubmit is checked first, but either one alone is enough to return false.
        /// </summary>
        public static bool IsValidSubmit() {
            string strValue = GetSetting("BravoRo.Service.ValidSubmit");
            if (strValue != null && strValue.Equals("false")) {
                return false;
            }
            strValue = GetSetting("BravoRo.Service.ValidSave");
            if (strValue != null && strValue.Equals("false")) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty value is normalised to null, so callers need only test for null.
        /// </summary>
        public static String CorrectFirstMessage() {
            String strValue = GetSetting("BravoRo.Service.CorrectFirstMessage");
            if (strValue == null || strValue.Length <= 0) {
                return null;
            }
            return strValue;
        }
                
        /// <summary>
        /// The index is fixed at 1, so only the key ending in Uri1 is consulted, and the uri must
        /// match it exactly, case included.
        /// </summary>
        public static bool IsXmlSchemaValidationInBrowser(String uri) {
            int i = 1;
            String strValue = GetSetting("BravoRo.Service.XmlSchemaValidationInBrowserUri"+i);
            if (strValue != null && strValue.Equals(uri)) {
                return true;
            }
            return false;
        }

        public static bool IsCN() {
            String strValue = GetSetting("BravoRo.Service.CN");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The global setting is checked first; only when it is not exactly true does the form's
        /// JetContext flag decide. form and its JetContext are read only on that second path, so a
        /// null form passes when the setting is true.
        /// </summary>
        public static bool NoValidation(BravoRo.Service.Entity.Form form) {
            String strValue = GetSetting("BravoRo.Service.NoValidation");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            if(form.JetContext.NoValidation) {
                return true;
            }
            return false;
        }

        public static bool NoPostback() {
            String strValue = GetSetting("BravoRo.Service.NoPostback");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool EnableScriptX() {
            String strValue = GetSetting("BravoRo.Service.ScriptX");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opt-out: the session cache is on unless the key is exactly false.
        /// </summary>
        public static bool EnabledSessionCache() {
            String strValue = GetSetting("BravoRo.Service.SessionCache");
            if (strValue != null && strValue.Equals("false")) {
                return false;
            }
            return true;
        }

        public static bool ShowIFrame() {
            String strValue = GetSetting("BravoRo.Service.ShowIFrame");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opt-out: template files are deleted unless the key is exactly false.
        /// </summary>
        public static bool DeleteTemplateFiles() {
            String strValue = GetSetting("BravoRo.Service.DeleteTemplateFiles");
            if (strValue != null && strValue.Equals("false")) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two spellings switch AJAX off, false and none; any other value or a missing key keeps it
        /// on.
        /// </summary>
        public static bool UseAJAX() {
            String strValue = GetSetting("BravoRo.Service.UseAJAX");
            if (strValue != null) {
                if (strValue.Equals("false") || strValue.Equals("none")) {
                    return false;
                }
            }
            return true;
        }

        public static bool ShowTaskPaneOnlyWhileButtonClicked() {
            String strValue = GetSetting("BravoRo.Service.ShowTaskPaneOnlyWhileButtonClicked");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool DisablePrintFormatting() {
            String strValue = GetSetting("BravoRo.Service.DisablePrintFormatting");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opt-out, so the DEF menu is hidden by default and shown only for the exact value false.
        /// </summary>
        public static bool HideDEFMenu() {
            String strValue = GetSetting("BravoRo.Service.HideDEFMenu");
            if (strValue != null && strValue.Equals("false")) {
                return false;
            }
            return true;
        }

        public static bool HidePrintableVersionMenu() {
            String strValue = GetSetting("BravoRo.Service.HidePrintableVersionMenu");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool HideSwitchViewMenus() {
            String strValue = GetSetting("BravoRo.Service.HideSwitchViewMenus");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool EnableUnderline() {
            String strValue = GetSetting("BravoRo.Service.EnableUnderline");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool SetupAPIExtract() {
            String strValue = GetSetting("BravoRo.Service.SetupAPIExtract");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any present value, even an empty one, is returned unchanged. The default is script
        /// source rather than a plain feature list: the left offset is an expression on
        /// window.screen.width, so on a 1280-pixel-wide screen it yields left=1050.
        /// </summary>
        public static string TaskPaneFeatures() {
            String strValue = GetSetting("BravoRo.Service.TaskPaneFeatures");
            if (strValue != null) {
                return strValue;
            }

            strValue = "'left=' + (window.screen.width - 230) + ',top=120,height=550,width=200,status=no,toolbar=no,menubar=no,location=no,resizable=yes,scrollbars=yes'";
            return strValue;
        }

        /// <summary>
        /// Returned raw; null when the key is configured in neither source.
        /// </summary>
        public static string GlobalConnectionString() {
            String strValue = GetSetting("BravoRo.Service.GlobalConnectionString");
            return strValue;
        }

        public static bool AutoFocus() {
            String strValue = GetSetting("BravoRo.Service.AutoFocus");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool ExportPrintableHtml() {
            String strValue = GetSetting("BravoRo.Service.ExportPrintableHtml");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A missing key means modaless. The value none is mapped to null so callers can test for
        /// null to skip the progress display; anything else passes through as given.
        /// </summary>
        public static String ShowProgress() {
            String strValue = GetSetting("BravoRo.Service.ShowProgress");
            if (strValue == null) {
                strValue = "modaless";
            }
            if (strValue.Equals("none")) {
                return null;
            }
            return strValue;
        }

        public static string SystemAssemblyFullName() {
            String strValue = GetSetting("BravoRo.Service.SystemAssemblyFullName");
            return strValue;
        }

        public static bool PureSoapExceptionMessage() {
            String strValue = GetSetting("BravoRo.Service.PureSoapExceptionMessage");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both branches return the raw setting, which is null when the key is absent.
        /// </summary>
        public static string FormViewMarginLeft() {
            String strValue = GetSetting("BravoRo.Service.FormViewMarginLeft");
            if (strValue != null) {
                return strValue;
            }
            return null;
        }

        /// <summary>
        /// Opt-out: true unless the key is exactly false.
        /// </summary>
        public static bool WingdingsPureANSI() {
            String strValue = GetSetting("BravoRo.Service.WingdingsPureANSI");
            if(strValue != null && strValue.Equals("false")) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the credentials in the session under WEB_ADAPTER_PREFIX plus the adapter name, so
        /// a second call for the same adapter replaces the first. Realm is always set to an empty
        /// string. When the context has no session, nothing is stored and no error is raised.
        /// </summary>
        public static void CacheWebAdapterAuthentication(HttpContext httpContext, String adapterName, String method, String userName, String password) {
            if(httpContext.Session != null) {
                UnauthorizedConnection c = new UnauthorizedConnection();
                c.ConnectionName = adapterName;
                c.AuthenticateType = method;
                c.Realm = "";
                c.Username = userName;
                // The password is placed in the session object as given.
                c.Password = password;
                httpContext.Session[BravoRo.Service.Util.JetConstant.WEB_ADAPTER_PREFIX + adapterName] = c;
            }
        }

        /// <summary>
        /// Only a missing key falls back to MessageUtil. Unlike PrintableVersionMenuText, an empty
        /// value is returned as the empty string.
        /// </summary>
        public static string SelectFileMessage() {
            String strValue = GetSetting("BravoRo.Service.SelectFileMessage");
            if(strValue != null) {
                return strValue;
            }
            return MessageUtil.SelectFileMessage();
        }

        public static string CannotInsertSectionOrRowMessage() {
            String strValue = GetSetting("BravoRo.Service.CannotInsertSectionOrRowMessage");
            return strValue;
        }

        public static string SaveAsPage() {
            String strValue = GetSetting("BravoRo.Service.SaveAsPage");
            return strValue;
        }

        /// <summary>
        /// Scans the keys of GetConfig, which is the bravoro section when present and appSettings
        /// only otherwise. Each value is then read through GetSetting's appSettings-first lookup. A
        /// key WebServiceProxy.NAME whose value equals webServiceUrl exactly selects NAME, and the
        /// first such key in enumeration order decides the result. Suffixed keys such as NAME.Url
        /// also start with the prefix and are compared the same way.
        /// </summary>
        public static WebProxyConfiguration GetWebServiceProxyConfiguration(String webServiceUrl) {
            // With no keys at all the loop runs zero times and null is returned.
            foreach (string key in GetConfig().AllKeys) {
                if (key.StartsWith("BravoRo.Service.WebServiceProxy.")) {
                    string value;
                    value = GetSetting(key);
                    if(value != null && value.Equals(webServiceUrl)) {
                        // Example: the key BravoRo.Service.WebServiceProxy.corp gives the name
                        // corp, and the proxy URL is then read from
                        // BravoRo.Service.WebServiceProxy.corp.Url.
                        string name = key.Substring("BravoRo.Service.WebServiceProxy.".Length);
                        string url = GetSetting("BravoRo.Service.WebServiceProxy." + name + ".Url");
                        if (url != null) {
                            WebProxyConfiguration configuration = new WebProxyConfiguration();
                            configuration.Url = url;
                            string authType = GetSetting("BravoRo.Service.WebServiceProxy." + name + ".AuthType");
                            // Domain, user name and password are read only when an auth type is
                            // given; otherwise they stay at the configuration object's defaults.
                            if (authType != null) {
                                configuration.AuthType = authType;
                                configuration.Domain = GetSetting("BravoRo.Service.WebServiceProxy." + name + ".Domain");
                                configuration.UserName = GetSetting("BravoRo.Service.WebServiceProxy." + name + ".UserName");
                                configuration.Password = GetSetting("BravoRo.Service.WebServiceProxy." + name + ".Password");
                            }
                            return configuration;
                        } else {
                            // A matching name without its own Url falls back to the
                            // WebServiceProxyDefault settings. If those are missing too, the scan
                            // continues with the next key instead of returning.
                            url = GetSetting("BravoRo.Service.WebServiceProxyDefaultUrl");
                            if (url != null) {
                                WebProxyConfiguration configuration = new WebProxyConfiguration();
                                configuration.Url = url;
                                string authType = GetSetting("BravoRo.Service.WebServiceProxyDefaultAuthType");
                                if (authType != null) {
                                    configuration.AuthType = authType;
                                    configuration.Domain = GetSetting("BravoRo.Service.WebServiceProxyDefaultDomain");
                                    configuration.UserName = GetSetting("BravoRo.Service.WebServiceProxyDefaultUserName");
                                    configuration.Password = GetSetting("BravoRo.Service.WebServiceProxyDefaultPassword");
                                }
                                return configuration;
                            }
                        }
                    }
                }
            }
            // No matching key, or matches with neither a named nor a default Url, gives null.
            return null;
        }
        
        public static string LinkCSS() {
            String strValue = GetSetting("BravoRo.Service.LinkCSS");
            return strValue;
        }
        
        
        public static bool EnableReplaceGroupingSymbol() {
            String strValue = GetSetting("BravoRo.Service.EnableReplaceGroupingSymbol");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }
        
        public static bool UnoverridableStyles() {
            String strValue = GetSetting("BravoRo.Service.UnoverridableStyles");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static string DefaultIFrameSrc() {
            String strValue = GetSetting("BravoRo.Service.DefaultIFrameSrc");
            return strValue;
        }

        /// <summary>
        /// Replace swaps every tilde in the value, not just the leading one. If PathUtil.getAppPath
        /// returns /app, then ~/static becomes /app/static.
        /// </summary>
        public static String StaticResourcePath(HttpContext httpContext) {
            String strValue = GetSetting("BravoRo.Service.StaticResourcePath");
            if (strValue != null && strValue.StartsWith("~")) {
                strValue = strValue.Replace("~", PathUtil.getAppPath(httpContext));
            }
            return strValue;
        }

        public static string ReusedSessionIDForLocalWebService() {
            String strValue = GetSetting("BravoRo.Service.ReusedSessionIDForLocalWebService");
            return strValue;
        }

        public static bool HideWS401Message() {
            String strValue = GetSetting("BravoRo.Service.HideWS401Message");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static string GlobalWSHost() {
            String strValue = GetSetting("BravoRo.Service.GlobalWSHost");
            return strValue;
        }

        /// <summary>
        /// Returned as stored; this class does not apply the pattern.
        /// </summary>
        public static string GlobalWSHostExcludedMatchPattern() {
            String strValue = GetSetting("BravoRo.Service.GlobalWSHost.ExcludedMatchPattern");
            return strValue;
        }

        /// <summary>
        /// Defaults to true: a missing key ignores validation, and only a present value other than
        /// exactly true turns validation back on.
        /// </summary>
        public static bool IgnoreXhtmlSchemaValidation() {
            String strValue = GetSetting("BravoRo.Service.IgnoreXhtmlSchemaValidation");
            if (strValue == null || strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static string TempFolder() {
            String strValue = GetSetting("BravoRo.Service.TempFolder");
            return strValue;
        }

        public static bool IsBasicAuthenticationSite() {
            String strValue = GetSetting("BravoRo.Service.IsBasicAuthenticationSite");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool EnableRichText() {
            String strValue = GetSetting("BravoRo.Service.EnableRichText");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the base name of the numbered local web service URL keys, defaulting to
        /// BravoRo.Service.LocalWSUrl, which IsLocalWSUrl extends with 1, 2, 3 and so on.
        /// </summary>
        public static string LocalWSUrlKey() {
            String strValue = GetSetting("BravoRo.Service.LocalWSUrlKey");
            if (strValue == null) {
                strValue = "BravoRo.Service.LocalWSUrl";
            }
            return strValue;
        }
        /// <summary>
        /// Lower-cases url, so a null url throws, then compares it with each numbered setting after
        /// trimming and lower-casing that value. Numbering must be contiguous: with LocalWSUrl1 and
        /// LocalWSUrl3 set but LocalWSUrl2 missing, the loop stops at 2 and never sees 3. When
        /// nothing matches, the manifest's form configuration decides, receiving the lower-cased
        /// url.
        /// </summary>
        public static bool IsLocalWSUrl(Manifest manifest, String url) {
            url = url.ToLower();
            String keyName = LocalWSUrlKey();
            int i = 1;
            string value = GetSetting(keyName + i);
            while (value != null) {
                if (value.Trim().ToLower().Equals(url)) {
                    return true;
                }
                i++;
                value = GetSetting(keyName + i);
            }
            return manifest.FormConfiguration.IsLocalWSUrl(url);
        }

        public static string DefaultViewWidth() {
            String strValue = GetSetting("BravoRo.Service.DefaultViewWidth");
            return strValue;
        }

        public static bool ScrollFollowUpFormViewIntoView() {
            String strValue = GetSetting("BravoRo.Service.ScrollFollowUpFormViewIntoView");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opt-out, like EnabledSessionCache: on unless the key is exactly false.
        /// </summary>
        public static bool EnableControlPSVI() {
            String strValue = GetSetting("BravoRo.Service.EnableControlPSVI");
            if (strValue != null && strValue.Equals("false")) {
                return false;
            }
            return true;
        }

        public static bool EnableProofing() {
            String strValue = GetSetting("BravoRo.Service.EnableProofing");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool HideTryAgainNotification() {
            String strValue = GetSetting("BravoRo.Service.HideTryAgainNotification");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static string PrintableVersionPage() {
            String strValue = GetSetting("BravoRo.Service.PrintableVersionPage");
            return strValue;
        }

        /// <summary>
        /// The key sits under a ScriptCodes sub-prefix, unlike most keys here.
        /// </summary>
        public static bool UseSafeSubset() {
            String strValue = GetSetting("BravoRo.Service.ScriptCodes.UseSafeSubset");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool HideDataLoadErrorMessage() {
            String strValue = GetSetting("BravoRo.Service.HideDataLoadErrorMessage");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool RemoveReadonlyDTButton() {
            String strValue = GetSetting("BravoRo.Service.RemoveReadonlyDTButton");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool EnableFormFieldsCache() {
            String strValue = GetSetting("BravoRo.Service.EnableFormFieldsCache");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool EnableXSLTC() {
            String strValue = GetSetting("BravoRo.Service.EnableXSLTC");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool ExportPrintablePDF() {
            String strValue = GetSetting("BravoRo.Service.ExportPrintablePDF");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        public static bool ShareXMLResourceFileDS() {
            String strValue = GetSetting("BravoRo.Service.ShareXMLResourceFileDS");
            if (strValue != null && strValue.Equals("true")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the BravoRo.ItemPicker prefix rather than BravoRo.Service.
        /// </summary>
        public static string ItemPickerDataProviderAssembly() {
            String strValue = GetSetting("BravoRo.ItemPicker.DataProviderAssembly");
            return strValue;
        }


        /// <summary>
        /// appSettings is consulted first and wins when both sources define the key. The bravoro
        /// section is read only when appSettings has no entry, and a missing section or key gives
        /// null. An empty string in appSettings is returned as is and does not fall through.
        /// </summary>
        public static string GetSetting(String key) {
            String strValue = ConfigurationSettings.AppSettings[key];
            if (strValue != null) {
                return strValue;
            }
            NameValueCollection collection = ConfigurationSettings.GetConfig("bravoro") as NameValueCollection;
            if (collection != null) {
                return collection[key];
            }
            return null;
        }


        /// <summary>
        /// The preference is the opposite of GetSetting's: the bravoro section is returned whole
        /// when it exists, and appSettings only when it does not. Callers enumerating these keys
        /// therefore see one source, never both.
        /// </summary>
        public static NameValueCollection GetConfig() {
            NameValueCollection collection = ConfigurationSettings.GetConfig("bravoro") as NameValueCollection;
            if (collection != null) {
                return collection;
            }
            return ConfigurationSettings.AppSettings;
        }
    }
}
