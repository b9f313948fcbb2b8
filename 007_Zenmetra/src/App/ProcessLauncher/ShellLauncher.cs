/*
 * Starts external programs and builds an encrypted login token. LaunchApp runs a support
 * executable with elevation. OpenUrl formats a looked-up template around the URL-encoded argument
 * and passes the result to TryStartProcess. TryStartProcess tries Process.Start directly and falls
 * back to a looked-up program. RunHidden starts that same program in a hidden window.
 * BuildLoginToken joins account, saved-token and version data into a lowercase encrypted string,
 * or returns null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using log4net;
using Zenmetra.DAL;

namespace App.ProcessLauncher
{
    internal class ShellLauncher
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LaunchApp(object c)
        {
            try
            {
                // The executable must sit in the folder GetSystemParentPath returns. Any failure
                // here, including a declined elevation prompt, is swallowed with no message.
                string path = Path.Combine(ShellLaunch.FileLauncher.GetSystemParentPath(), "Zenmetra.Support.exe");
                // The same looked-up string goes before and after the argument. If c is null, only
                // the two copies remain.
                ProcessStartInfo processStartInfo = new ProcessStartInfo(path, LookupString(202736) + (string)c + LookupString(202736));
                // "runas" asks Windows for elevation. A verb only applies when UseShellExecute is
                // true, so the next line is required.
                processStartInfo.Verb = "runas";
                processStartInfo.UseShellExecute = true;
                Process.Start(processStartInfo);
            }
            catch (Exception)
            {
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool TryStartProcess(object c)
        {
            try
            {
                // Any failure here, including an InvalidCastException when c is not a string,
                // falls through to the second attempt.
                Process.Start((string)c);
                return true;
            }
            catch
            {
                try
                {
                    // The fallback passes the string as the argument of a looked-up program. If
                    // this also throws, the error is shown and false is returned.
                    Process.Start(LookupString(318046), (string)c);
                    return true;
                }
                catch (Exception ex)
                {
                    Dialogs.MessageBoxHelper.ShowMessage(ex.Message, "登陆失败", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void OpenUrl(object c)
        {
            try
            {
                // URL-encoding keeps reserved characters in c intact inside the template. The bool
                // from TryStartProcess is ignored, since that method already shows its own error.
                string str = string.Format(LookupString(318090), Zenmetra.Utility.HttpSimulation.UrlEncode((string)c));
                TryStartProcess(str);
            }
            catch (Exception ex)
            {
                Dialogs.MessageBoxHelper.ShowMessage(ex.Message, "执行急速登陆错误", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunHidden(object c)
        {
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                // c fills the {0} slot of the template, and a null c leaves the slot empty.
                processStartInfo.Arguments = string.Format(LookupString(318268), c);
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // This is the same program TryStartProcess uses as its fallback.
                processStartInfo.FileName = LookupString(318046);
                Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                Dialogs.MessageBoxHelper.ShowMessage(ex.Message, "执行急速登陆错误", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string BuildLoginToken()
        {
            try
            {
                // The signed-in account's mobile, and the shopex id of the saved cloud-platform
                // token (compressed JSON under "OmniToken", as LoginCloud stores it).
                Zenmetra.Common.Models.Account account = Clock.SyncSession.GetActiveAccount();
                // With no signed-in account, mobile is empty, so the check below returns null.
                string mobile = account == null ? "" : account.Mobile;
                string token = ConfigAccess.AppConfigHelper.ReadConfigValue("OmniToken");
                // The stored value is compressed, so it is unzipped before deserializing. A
                // missing setting leaves shopexId empty.
                Zenmetra.ViewModels.Models.OmniToken omniToken = string.IsNullOrEmpty(token) ? null : JsonConvert.DeserializeObject<Zenmetra.ViewModels.Models.OmniToken>(Zenmetra.Utility.UtilHelper.StringUnZip(token));
                string shopexId = omniToken == null || omniToken.data == null ? "" : omniToken.data.shopexid;
                string version = Persistence.StartupHelper.AssemblyVersion.ToString();
                // Any blank field gives null instead of a partial token, so callers must handle
                // null.
                if (string.IsNullOrWhiteSpace(mobile) || string.IsNullOrWhiteSpace(shopexId) || string.IsNullOrWhiteSpace(version))
                {
                    return null;
                }
                Zenmetra.Common.Models.GarrorenClientLoginInfo garrorenClientLoginInfo = new Zenmetra.Common.Models.GarrorenClientLoginInfo();
                garrorenClientLoginInfo.Mobile = mobile;
                garrorenClientLoginInfo.ShopexId = shopexId;
                garrorenClientLoginInfo.Version = version;
                string json = JsonConvert.SerializeObject(garrorenClientLoginInfo);
                // The key comes from LookupString. The second argument is the local date as
                // yyyyMMdd, so the input to Encrypt changes at local midnight.
                string encrypted = Zenmetra.Utility.Security.Encrypt(json, LookupString(318872), DateTime.Now.ToString("yyyyMMdd"));
                return encrypted.ToLower();
            }
            catch (Exception ex)
            {
                // Errors are logged and control falls through to the null return.
                Log.ErrorFormat("取plat值出错：{0}", ex);
            }
            return null;
        }
        /// <summary>
        /// Maps a numeric id to a string from the resource table. Most command text in this class
        /// depends on it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string LookupString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
