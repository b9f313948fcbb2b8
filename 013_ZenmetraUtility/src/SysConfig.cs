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

        /// <summary>快递单模板目录</summary>
        public static string TemplateFilePath
        {
            get { return Path.Combine(DataRootPath, "Template"); }
        }

        /// <summary>模板图片目录</summary>
        public static string PicPath
        {
            get { return Path.Combine(DataRootPath, "Pic"); }
        }

        /// <summary>订单导入模板目录</summary>
        public static string ImportTradeTemplatePath
        {
            get { return Path.Combine(DataRootPath, "ImportTradeTemplate"); }
        }

        /// <summary>列表列设置目录</summary>
        public static string ColPath
        {
            get { return Path.Combine(DataRootPath, "Col"); }
        }

        /// <summary>随程序发布的文档（示例表格、说明视频）</summary>
        public static string DocPath
        {
            get { return Path.Combine(RootPath, "Doc"); }
        }

        /// <summary>打印模板引用的网页资源（图片）根目录</summary>
        public static string WebRootPath
        {
            get { return Path.Combine(RootPath, "Web"); }
        }

        /// <summary>临时目录</summary>
        public static string TmpFolderPath
        {
            get { return Path.Combine(RootPath, "tmp"); }
        }
    }
}
