/*
 * Builds and caches a process-wide collection of login entries, one for each shop that
 * Shop.GetNotDeletedList returns, and tracks which entry is current. LoadShopCollection fills the
 * cache once, under a lock. PopulateShops rebuilds it, but only after a first load has happened.
 * Both make the first shop with IsTaoBao set the current login, or else the first entry, and
 * neither replaces a login that is already current. ResolveShopDirectory and GetShopKey map a shop
 * to a folder under the print root and create that folder on demand.
 */
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Common.Models;
using System.Windows.Threading;
using Zenmetra.Utility;
using Zenmetra.Models;
using System.Windows.Resources;
using System.IO;
using Zenmetra.Views;
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.ViewModels;
using System.Reflection;
using log4net;
using ShopManagement;
using PrintTools;
namespace LoginSupport
{
    internal class ShopLoader
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Stays null until the first load, and PopulateShops reads that null as "never loaded".
        /// </summary>
        private static LoginInfoCollection loginCollection;
        /// <summary>
        /// Guards first-time construction so that concurrent callers of LoadShopCollection build
        /// the collection only once.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static LoginInfo currentLogin;

        public static LoginInfo GetCurrentLogin()
        {
            return currentLogin;
        }

        public static void SetCurrentLogin(object login)
        {
            // The cast throws InvalidCastException for an argument that is not a LoginInfo, while
            // null clears the current login.
            currentLogin = (LoginInfo)login;
        }

        public static LoginInfo GetLoginInfo()
        {
            return ShopDialogHelper.ResolveLoginInfo();
        }

        public static LoginInfo DefaultLogin
        {
            get
            {
                return ShopDialogHelper.LoadLoginInfo();
            }
        }

        /// <summary>
        /// Queries the shops only on the first call and returns the same cached instance on every
        /// later call.
        /// </summary>
        public static LoginInfoCollection LoadShopCollection()
        {
            lock (SyncRoot)
            {
                if (loginCollection == null)
                {
                    loginCollection = new LoginInfoCollection();
                    Shop shop = new Shop();
                    List<ShopInfo> shops = shop.GetNotDeletedList();
                    foreach (ShopInfo shopInfo in shops)
                    {
                        LoginInfo login = new LoginInfo(shopInfo);
                        loginCollection.PushOne(login);
                        // Example: with no current login and shops A (flag unset), B (set) and C
                        // (set), B becomes current. If no shop has the flag set, the fallback
                        // below picks A.
                        if (GetCurrentLogin() == null && shopInfo.IsTaoBao)
                        {
                            SetCurrentLogin(login);
                        }
                    }
                    // An empty shop list leaves the collection empty and the current login null.
                    if (GetCurrentLogin() == null && loginCollection.Count > 0)
                    {
                        SetCurrentLogin(loginCollection[0]);
                    }
                }
            }
            return loginCollection;
        }

        public static void PopulateShops()
        {
            // A rebuild happens only after a load, so the first load must go through
            // LoadShopCollection.
            if (loginCollection == null)
            {
                return;
            }
            // Assigns a new instance, so callers still holding the old collection keep seeing the
            // old entries.
            loginCollection = new LoginInfoCollection();
            Shop shop = new Shop();
            List<ShopInfo> shops = shop.GetNotDeletedList();
            foreach (ShopInfo shopInfo in shops)
            {
                LoginInfo login = new LoginInfo(shopInfo);
                loginCollection.PushOne(login);
                if (GetCurrentLogin() == null && shopInfo.IsTaoBao)
                {
                    SetCurrentLogin(login);
                }
            }
            if (GetCurrentLogin() == null && loginCollection.Count > 0)
            {
                SetCurrentLogin(loginCollection[0]);
            }
        }

        public static string ResolveShopDirectory(object shopType, object shopIdent)
        {
            // The folder name comes from a resource format string filled with the shop type and
            // ident.
            string path = Path.Combine(PrintCheckHelper.GetRootPath(), string.Format(Resources2.ResourceLookup.GetString2(320740), shopType, shopIdent));
            // The folder exists on return, so callers can write into it directly.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetShopKey(object shop)
        {
            // A null shop yields an empty string instead of a path, and a non-ShopInfo argument
            // throws from the cast.
            if (shop == null)
            {
                return "";
            }
            ShopInfo shopInfo = (ShopInfo)shop;
            return ResolveShopDirectory(shopInfo.ShopType, shopInfo.ShopIdent);
        }
    }
}
