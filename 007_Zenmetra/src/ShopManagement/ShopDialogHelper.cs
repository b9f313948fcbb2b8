/*
 * Opens the shop add and edit windows, and recovers the saved login from the app config. EditShop
 * runs a modal edit dialog and reports whether it was confirmed. AddShop records a usage
 * statistic, then opens a non-modal add window. LoadLoginInfo and ResolveLoginInfo both read the
 * configured loginName and look it up as an integer id in the collection from ShopLoader. They
 * return the entry only if it exists and is not marked deleted.
 */
namespace ShopManagement
{
    using System;
    using System.Windows;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;
    using Zenmetra.Views;
    using Zenmetra.Common.Models;
    using System.Windows.Threading;
    using Zenmetra.Utility;
    using System.Windows.Interop;
    using Zenmetra.BLL;
    using Zenmetra.ViewModels.Models;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    class ShopDialogHelper
    {
        /// <summary>
        /// The cast throws InvalidCastException unless shop is a ShopInfo. ShowDialog yields true
        /// only on confirmation; false, or null when closed without a result, shows a warning box
        /// and returns false.
        /// </summary>
        internal static bool EditShop(object shop)
        {
            bool result;
            Zenmetra.Views.ShopEdit shopEdit = new Zenmetra.Views.ShopEdit(Zenmetra.ViewModels.ActionType.Edit, (Zenmetra.Models.ShopInfo)shop);
            shopEdit.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            bool? flag = shopEdit.ShowDialog();
            if (!(flag.HasValue && flag.GetValueOrDefault()))
            {
                Dialogs.MessageBoxHelper.ShowMessage("店铺信息不完整或不正确！", "信息", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                result = false;
                return result;
            }
            result = true;
            return result;
        }

        public static Zenmetra.ViewModels.LoginInfo LoadLoginInfo()
        {
            // A value that is not a whole number in Int32 range makes Convert.ToInt32 throw rather
            // than return null.
            string loginName = ConfigAccess.AppConfigHelper.ReadConfigValue("loginName");
            Zenmetra.ViewModels.LoginInfo user = null;
            bool flag;
            // flag true means there is no usable login: the key is empty, the id is not found, or
            // the shop is deleted.
            if (string.IsNullOrEmpty(loginName))
            {
                flag = true;
            }
            else
            {
                Zenmetra.ViewModels.LoginInfo found = GetLoginCollection().Get(Convert.ToInt32(loginName));
                if (found == null)
                {
                    flag = true;
                }
                else
                {
                    // IsDeleted is read through the entry's ShopInfo type, so a deleted shop
                    // yields null.
                    Zenmetra.Models.ShopInfo shopInfo = found;
                    flag = shopInfo.IsDeleted;
                }
            }
            if (!flag)
            {
                user = GetLoginCollection().Get(Convert.ToInt32(loginName));
            }
            return user;
        }

        public static Zenmetra.ViewModels.LoginInfo ResolveLoginInfo()
        {
            string loginName = ConfigAccess.AppConfigHelper.ReadConfigValue("loginName");
            Zenmetra.ViewModels.LoginInfo user = null;
            // Gives the same outcome as LoadLoginInfo, but the lookup is nested so an empty key
            // never loads the collection.
            bool isMissing = string.IsNullOrEmpty(loginName);
            if (!isMissing)
            {
                Zenmetra.ViewModels.LoginInfo saved = GetLoginCollection().Get(Convert.ToInt32(loginName));
                if (saved == null)
                {
                    isMissing = true;
                }
                else
                {
                    Zenmetra.Models.ShopInfo shopInfo = saved;
                    isMissing = shopInfo.IsDeleted;
                }
                if (!isMissing)
                {
                    user = GetLoginCollection().Get(Convert.ToInt32(loginName));
                }
            }
            return user;
        }

        public static void AddShop()
        {
            ServerSync.ServerSyncJob.TrackStatistic(Zenmetra.ViewModels.Models.StatisticEnums.添加店铺);
            Zenmetra.Views.ShopAdd shopAdd = new Zenmetra.Views.ShopAdd();
            shopAdd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // Show returns at once, so the caller gets no result from the add window.
            shopAdd.Show();
        }

        private static Zenmetra.ViewModels.LoginInfoCollection GetLoginCollection()
        {
            return LoginSupport.ShopLoader.LoadShopCollection();
        }
    }
}
