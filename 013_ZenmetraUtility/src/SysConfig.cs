using System;
using System.IO;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 系统路径配置：程序目录下的 data 为数据根目录，设置文件在 data\setting 下。
    /// 只拼接路径，不访问磁盘，可在静态初始化里放心使用。
    /// </summary>
    public static class SysConfig
    {
        /// <summary>程序所在目录</summary>
        public static string RootPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>数据根目录（数据库、模板、设置等）</summary>
        public static string DataRootPath
        {
            get { return Path.Combine(RootPath, "data"); }
        }

        /// <summary>服务配置文件：[DB] DbServer/DbPort</summary>
        public static string ServiceConfigFile
        {
            get { return Path.Combine(DataRootPath, "setting", "service.ini"); }
        }

        /// <summary>程序设置文件</summary>
        public static string FXConfigFile
        {
            get { return Path.Combine(DataRootPath, "setting", "config.ini"); }
        }

        /// <summary>升级程序的本地设置：[UpdaterOptions]</summary>
        public static string UpdaterSettingFile
        {
            get { return Path.Combine(RootPath, "updater.ini"); }
        }

        /// <summary>临时目录</summary>
        public static string TmpFolderPath
        {
            get { return Path.Combine(RootPath, "tmp"); }
        }
    }
}
