/*
 * Drives a login window: IDataErrorInfo checks the user name and password for emptiness and keeps
 * IsValidate in step. The save command posts the credentials, decodes the returned token, and then
 * either creates or refreshes a shop record. A progress window stays open during the call and is
 * closed on every exit path. On success the window closes with a true dialog result, and LoginInfo
 * holds the logged-in shop. The constructor generates a key and warns when no cached account node
 * is found.
 */
using DevExpress.Mvvm;
using log4net;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Windows;
using Zenmetra.Views;
using Zenmetra.DAL;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Newtonsoft.Json;
using System.Windows.Interop;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;
using ApiClientSupport;
using Serialization;
using LoginSupport;
using Dialogs;
using Clock;
using App.ProcessLauncher;

namespace Zenmetra.ViewModels
{
	public class LoginMatrixFXViewModel : ZenmetraViewModel, IDataErrorInfo
	{


		/// <summary>
		/// 程序记录器
		/// </summary>
		static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


		String Uniquekey = "";


		public LoginMatrixFXViewModel()
		{
			ToUriCommand = new DelegateCommand(VeriflyTmsLicense);
			initializeParam();
		}

		#region Login
		private string _UserName;



		private string _PassWord;

		private bool validateYes = false;

		private LoginInfo _loginInfo;
		public LoginInfo LoginInfo
		{
			get
			{
				return _loginInfo;
			}
			set
			{
				_loginInfo = value;
			}
		}


		private DelegateCommand _ToUriCommand;
		public DelegateCommand ToUriCommand
		{
			get
			{
				return _ToUriCommand;
			}
			set
			{
				_ToUriCommand = value;
			}
		}

		private DelegateCommand<Window> _QueryBindInfoCommand;
		public DelegateCommand<Window> QueryBindInfoCommand
		{
			get
			{
				return _QueryBindInfoCommand;
			}
			set
			{
				_QueryBindInfoCommand = value;
			}
		}



		public string Error { get { return null; } }

		/// <summary>
		/// Returns a message only for an empty UserName or PassWord, and null for any other column.
		/// Every call also recomputes IsValidate from both fields, so each validation query from
		/// the binding keeps it current.
		/// </summary>
		public string this[string columnName]
		{



			get
			{
				String result = null;
				switch (columnName)
				{
					case "UserName":
						{
							if (String.IsNullOrEmpty(UserName))
							{
								result = "你个弱鸡";
							}
						}
						break;
					case "PassWord":
						{
							if (String.IsNullOrEmpty(PassWord))
							{
								result = "请输入密码";
							}
						}
						break;
					default: break;
				}
				IsValidate = !String.IsNullOrEmpty(UserName) && !String.IsNullOrEmpty(PassWord);
				return result;

			}
		}

		public bool IsValidate
		{
			get
			{
				return validateYes;
			}

			set
			{
				// Notifies only on an actual change, so repeated validation queries raise no
				// redundant events.
				if (validateYes != value)
				{
					validateYes = value;
					this.RaisePropertyChanged("IsValidate");
				}
			}
		}

		public string UserName
		{


			get
			{
				return _UserName;
			}
			set
			{
				if (_UserName != value)
				{

					_UserName = value;
					this.RaisePropertyChanged("UserName");
				}
			}
		}

		public string PassWord
		{
			get
			{
				return _PassWord;
			}

			set
			{
				if (_PassWord != value)
				{
					_PassWord = value;
					this.RaisePropertyChanged("PassWord");
				}
			}
		}

		#endregion
		private void initializeParam()
		{
			// The "N" format gives 32 hex digits without hyphens.
			Uniquekey = System.Guid.NewGuid().ToString("N");
			if (SyncSession.LoadCachedAccountNode() == null)
			{
				MessageBoxHelper.ShowMessage("未找到账户信息");
			}
		}

		private void VeriflyTmsLicense()
		{
			// Bound to ToUriCommand through the constructor.
			ShellLauncher.TryStartProcess("Attest不可用");

		}

		protected override void SaveCommandExecute(Window win)
		{
			var shWindow = new ProgressWindow(Extra.ResStaticText.ACTION_LOGIN_CAPTION) { };

			try
			{
				shWindow.Show();

				var apiResult = AuthClient.PostEncrypted(UserName, PassWord);
				// A failed call shows and logs the returned code and message, then stops before
				// any token handling.
				if (apiResult.result == false)
				{
					shWindow.Close();
					MessageBoxHelper.ShowMessage(String.Format(Extra.ResStaticText.ERROR_LOGIN_NETWORK, apiResult.code, apiResult.msg));
					log.Error(String.Format(Extra.ResStaticText.LOG_LOGIN_FAILED_TEMPLATE, apiResult.code, apiResult.msg));
					return;
				}
				if (String.IsNullOrWhiteSpace(apiResult.data))
				{
					shWindow.Close();
					var msgTemp = Extra.ResStaticText.ERROR_LOGIN_CONTENT;
					var msg = String.Format(msgTemp, Extra.ResStaticText.ERROR_NOT_FOUND);
					MessageBoxHelper.ShowMessage(msg);
					log.Error(String.Format("登录失败：{0}", Extra.ResStaticText.ERROR_NOT_FOUND));
					return;
				}
				var token = PayloadDecoder.DeserializePayload<OmniToken>(apiResult.data);
				// The token is accepted only when it is non-null and both access_token and eid are
				// non-empty; otherwise the unknown-error message is shown.
				if (token != null && !String.IsNullOrEmpty(token.access_token) && !String.IsNullOrEmpty(token.data.eid))
				{
					// An eid shorter than 10 characters is rejected. A longer but non-numeric eid
					// makes long.Parse throw below, which the catch block handles.
					if (token.data.eid.Length < 10)
					{
						shWindow.Close();
						MessageBoxHelper.ShowMessage(Extra.ResStaticText.ERROR_NOT_MATCH);
						return;
					}

					// The shop identity is built from the token, so a shopexid of 123 yields
					// "omni_123".
					var shopIdent = "omni_" + token.data.shopexid;
					var shopType = "omni";
					ShopLoader.ResolveShopDirectory(shopType, shopIdent);
					shWindow.Close();
					var shop = new Zenmetra.BLL.Shop();
					var dbShopInfo = shop.GetBy(shopType, shopIdent);
					// A missing record starts from a bare LoginInfo, while a deleted one is copied
					// from the stored row. Either way it is added as a new record with fresh
					// session fields.
					if (dbShopInfo == null || dbShopInfo.IsDeleted)
					{
						LoginInfo eventArgs = null;
						if (dbShopInfo == null)
						{
							eventArgs = new LoginInfo() { ShopType = shopType, ShopIdent = shopIdent };
						}
						else
						{
							eventArgs = new LoginInfo(dbShopInfo);
						}
						ShopLoader.SetCurrentLogin(eventArgs);
						eventArgs.SessionKey = Guid.NewGuid().ToString("N").Replace("-", "");
						eventArgs.SellerId = long.Parse(token.data.eid);
						eventArgs.RefreshTime = DateTime.Now;
						eventArgs.ApiLicence = Zenmetra.Utility.Security.EncryptDES(eventArgs.SessionKey);
						eventArgs.SessionId = 0;
						var result = shop.Add(eventArgs);
						// The id returned by Add becomes ShopId, which ShopEdit receives with the
						// rest of the object.
						eventArgs.ShopId = result;
						this.LoginInfo = eventArgs;

						ShopEdit shopEdit = new ShopEdit(ActionType.Initialize, eventArgs) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
						var bResult = shopEdit.ShowDialog();
						// Only a confirmed edit reloads the stored record, carrying the session
						// key over. If the dialog is cancelled, LoginInfo stays the object that
						// was just added.
						if (bResult == true)
						{
							var dbInfo = shop.GetBy(eventArgs.ShopType, eventArgs.ShopIdent);

							this.LoginInfo = new LoginInfo(dbInfo);
							this.LoginInfo.SessionKey = eventArgs.SessionKey;
						}
					}
					else
					{
						// An existing live record keeps its settings but gets a new seller id,
						// licence and refresh time, and its session id is reset to 0.
						dbShopInfo.SellerId = long.Parse(token.data.eid);
						dbShopInfo.SessionId = 0;
						dbShopInfo.RefreshTime = DateTime.Now;
						dbShopInfo.ApiLicence = Zenmetra.Utility.Security.EncryptDES(Guid.NewGuid().ToString("N").Replace("-", ""));
						shop.Update(dbShopInfo);

						// An existing LoginInfo is reused, and only its licence, refresh time,
						// session key and session id are overwritten.
						if (this.LoginInfo == null)
						{
							this.LoginInfo = new LoginInfo(dbShopInfo);
						}

						this.LoginInfo.ApiLicence = dbShopInfo.ApiLicence;
						this.LoginInfo.RefreshTime = dbShopInfo.RefreshTime;
						this.LoginInfo.SessionKey = Guid.NewGuid().ToString("N").Replace("-", "");
						this.LoginInfo.SessionId = 0;
					}


					// A true DialogResult is set only on this success path, which lets the caller
					// tell a login apart from a closed window.
					win.DialogResult = true;
					win.Close();
				}
				else
				{
					shWindow.Close();
					MessageBoxHelper.ShowMessage(Extra.ResStaticText.ERROR_LOGIN_UNKNOWN);
				}

			}
			catch (Exception ex)
			{
				shWindow.Close();
				MessageBoxHelper.ShowMessage(Extra.ResStaticText.ERROR_LOGIN_RESOVER);
				log.Error(Extra.ResStaticText.LOG_LOGIN_FAILED_TEMPLATE, ex);
			}
			finally
			{
				shWindow.Close();
			}
		}


		protected override void CloseCommandExecute(Window win)
		{
			// Closing without setting DialogResult makes ShowDialog return false to the caller.
			win.Close();
		}
	}
}
