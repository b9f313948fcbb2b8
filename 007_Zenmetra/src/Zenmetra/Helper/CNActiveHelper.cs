/*
 * Reads the Windows registry to tell whether a print client is installed and whether this
 * program's own folder lies within that client's registered install path. Both the 64-bit key and
 * the WOW6432Node key are checked, and the static constructor caches their default values once,
 * before any member is used.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using Zenmetra.Models;
using Zenmetra.Controller.PrintController;
using System.Text.RegularExpressions;

namespace Zenmetra.Helper {
    public class CNActiveHelper {
        #region 是否安装菜鸟打印控件

        private static object installPath;//安装的版本地址
        private static object installPath32;//32位
        private static object windowsBuildLab;//系统版本信息


        /// <summary>
        /// 是否有新版本的菜鸟控件
        /// </summary>
        public static bool IsHaveNewCaiNiao {
            get {
                // True when the template collection has at least one entry.
                int cnVerion = CNTemplateController.CNMyTemplate.Count;
                bool isNewVersion = cnVerion > 0;
                return isNewVersion;
            }
        }

        /// <summary>
        /// 是否安装新版本菜鸟控件
        /// </summary>
        public static bool IsInstallNewCaiNiao {
            get {
                // Registry.GetValue returns null only when the key itself is missing, so either
                // key existing counts as installed, even if its default value is empty.
                bool isInstallMyself = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\dl_print_client", "", "") != null;
                bool isInstall32NewCaiNiao = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\dl_print_client", "", "") != null;
                return isInstallMyself || isInstall32NewCaiNiao;
            }
        }

        /// <summary>
        /// Runs once per process, so a client installed later leaves these cached values null.
        /// </summary>
        static CNActiveHelper() {
            installPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\dl_print_client", "", "");
            installPath32 = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\dl_print_client", "", "");
            windowsBuildLab = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "buildlabEx", "");
        }

        /// <summary>
        /// 客户端与安装的控件是否是同一个目录,
        /// </summary>
        public static bool IsSameDirectory {
            get {
                try {

                    // Falls back to the 32-bit path only when the 64-bit default value is null.
                    string regPath;
                    /* Note:
                          在64位系统中会存在两个注册表
                        1：Win64注册表：…\ HKEY_LOCAL_MACHINE\SOFTWARE\dl_print_client
                        2：Win32注册表：…\ HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\dl_print_client
                     使用方式：
                         a：当程序要使用Win64注册表时，不要做特殊处理，顺着上面的写就可以了
                         b：当程序要使用Win32注册表时，将原来的SOFTWRAE替换成SOFTWRAE\WOW6432Node即可
                    */
                    if (IsInstallNewCaiNiao) {
                        //优先使用安装的版本地址
                        if (CNActiveHelper.installPath != null)
                            regPath = CNActiveHelper.installPath.ToString();//安装的版本地址
                        else//否则使用32位菜鸟的地址
                            regPath = CNActiveHelper.installPath32.ToString();//32位菜鸟的地址
                    } else
                        throw new Exception("没有安装菜鸟，却调用IsSameDirectory");
                    // The escaped base directory is matched as a substring anywhere in the
                    // registered path, ignoring case. For example, "C:\App\Print\" contains the
                    // base "c:\app\", so this yields true.
                    return Regex.IsMatch(regPath, Regex.Escape(System.AppDomain.CurrentDomain.BaseDirectory), RegexOptions.IgnoreCase);
                } catch (Exception ex) { throw ex; }
            }
        }
        #endregion

    }
}
