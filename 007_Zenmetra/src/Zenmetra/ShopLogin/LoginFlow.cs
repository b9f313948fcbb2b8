/*
 * Shows a modal login window for a shop platform and, if the user confirms, looks up the shop
 * named by the login; only a shop that exists and is not deleted gets its login marked with a
 * status text, added to the login collection and shown in a refreshed main-window shop list.
 * TryLogin starts with no prior login and takes the platform from a resource string. The static
 * helpers each cast an object argument to its concrete type and read or write one member.
 */
using Zenmetra.Views;
using System;
using System.Collections.Generic;


namespace Zenmetra.ShopLogin
{
	internal partial class LoginFlow
	{
		// The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
		private static void RegisterInstance(object instance) { }
		public static bool TryLogin() {
			string shopIdent;
			Zenmetra.ViewModels.LoginInfo loginInfo = null;
			bool result = RunLoginFlow(ref loginInfo, out shopIdent, (string)GetResourceText(82236));
			return result;
		}

		public static bool RunLoginFlow(ref Zenmetra.ViewModels.LoginInfo loginInfo, out string shopIdent, string platform = "1688") {
			// Assigned first so every early return still leaves the out parameter set, as C#
			// requires.
			shopIdent = null;
			Zenmetra.Views.Login1688 loginWindow = new Zenmetra.Views.Login1688(loginInfo, platform);
			SetWindowStartupLocation(loginWindow, System.Windows.WindowStartupLocation.CenterScreen);
			System.Nullable<bool> dialogResult = loginWindow.ShowDialog();
			// A closed or cancelled dialog gives false or null, and GetValueOrDefault turns null
			// into false, so only an explicit true goes on.
			if (!dialogResult.GetValueOrDefault()) {
				return false;
			}
			string ident = (string)GetShopIdent(GetLoginInfo(GetLoginViewModel(loginWindow)));
			Zenmetra.BLL.Shop shop = new Zenmetra.BLL.Shop();
			Zenmetra.Models.ShopInfo shopInfo = (Zenmetra.Models.ShopInfo)FindShop(shop, platform, ident);
			// On this failure loginInfo keeps the caller's value and shopIdent stays null.
			if (shopInfo == null || IsShopDeleted(shopInfo)) {
				return false;
			}
			// The caller's loginInfo is replaced only after the shop check passes.
			loginInfo = (Zenmetra.ViewModels.LoginInfo)GetLoginInfo(GetLoginViewModel(loginWindow));
			shopIdent = ident;
			SetLoginStatus(loginInfo, GetResourceText(83588));
			// The bool that PushOne returns is not checked, so the flow reports success either
			// way.
			AddLoginInfo(GetLoginInfoCollection(), loginInfo);
			RefreshMainWindowShopList(GetMainWindow());
			return true;
		}

		public LoginFlow() {
			InitializeBase();
			RegisterInstance(this);
		}

		internal static object GetResourceText(int c) {
			return Resources2.ResourceLookup.GetString2(c);
		}

		internal static void SetWindowStartupLocation(object c, System.Windows.WindowStartupLocation d) {
			((System.Windows.Window)c).WindowStartupLocation = d;
		}

		internal static object GetLoginViewModel(object c) {
			return ((Zenmetra.Views.Login1688)c).ViewModel;
		}

		internal static object GetLoginInfo(object c) {
			return ((Zenmetra.ViewModels.Login1688ViewModel)c).LoginInfo;
		}

		internal static object GetShopIdent(object c) {
			return ((Zenmetra.Models.ShopInfo)c).ShopIdent;
		}

		internal static object FindShop(object c, object d, object e) {
			return ((Zenmetra.BLL.Shop)c).GetBy((string)d, (string)e);
		}

		internal static bool IsShopDeleted(object c) {
			return ((Zenmetra.Models.ShopInfo)c).IsDeleted;
		}

		internal static void SetLoginStatus(object c, object d) {
			((Zenmetra.ViewModels.LoginInfo)c).Status = (string)d;
		}

		internal static object GetLoginInfoCollection() {
			return LoginSupport.ShopLoader.LoadShopCollection();
		}

		internal static bool AddLoginInfo(object c, object d) {
			return ((Zenmetra.ViewModels.LoginInfoCollection)c).PushOne((Zenmetra.ViewModels.LoginInfo)d);
		}

		internal static object GetMainWindow() {
			return Zenmetra.MainWindow.GetInstance();
		}

		internal static void RefreshMainWindowShopList(object c) {
			((Zenmetra.MainWindow)c).RefreshShopList();
		}

		internal static void InitializeBase() {
			Startup.Initializer.Warmup();
		}
	}
}
