/*
 * Backs the YL login dialog. UserName and PassWord are checked through IDataErrorInfo, and the
 * save command calls YLApiService.LoginYLV2, where any result code other than 1000 counts as
 * failure. On success it resolves the shop directory and looks up the shop by type "YL" and user
 * name. If the shop is missing or flagged deleted, it builds a LoginInfo, stores the encrypted
 * credential JSON, adds the shop and opens ShopEdit. LoginInfo is assigned only in that branch.
 * The window then closes with DialogResult true.
 */
using System;
using System.Linq;
using DevExpress.Mvvm;
using Microsoft.Win32;
using Zenmetra.Utility;
using Zenmetra.Services.YL;
using log4net;
using System.Web;
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.Models;
using Dialogs;
using LoginSupport;
using TradeSync4;


namespace Zenmetra.ViewModels
{
    public class LoginYLViewModel:ZenmetraViewModel, System.ComponentModel.IDataErrorInfo
    {
          private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

          /// <summary>
          /// Recomputed by the indexer on every validation query, so it reflects the latest binding
          /// check rather than each property set.
          /// </summary>
          private bool _isValidate = false;

          private string _userName = string.Empty;

          private string _passWord = string.Empty;

          /// <summary>
          /// Stays null unless this login created or restored a shop record.
          /// </summary>
          private LoginInfo _loginInfo = null;

        /// <summary>
        /// 登录信息
        /// </summary>
          public LoginInfo LoginInfo
        {
            get { return _loginInfo; }
            set { _loginInfo = value; }
        }

          public DelegateCommand ToUriCommand { get; set; }

          #region 验证

        /// <summary>
        /// 数据错误检索 模式
        /// </summary>
          public string Error
          {
              // Null means no object-level error, so only the per-column messages from the indexer
              // are shown.
              get { return null; }
          }

        /// <summary>
        /// 数据错误检索
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
          public string this[string columnName]
          {
              get
              {
                  string result = null;
                  // Only "UserName" and "PassWord" can yield a message, and any other column
                  // returns null. For example, an empty UserName gives the empty-account message.
                  switch (columnName)
                  {
                      case "UserName":
                          if (string.IsNullOrEmpty(this.UserName))
                          {
                              result = "账户名称不能为空";
                          }
                          break;
                      case "PassWord":
                          if (string.IsNullOrEmpty(this.PassWord))
                          {
                              result = "登录密码不能为空";
                          }
                          break;
                      default:
                          result = null;
                          break;
                  }
                  // A side effect of every column query: with UserName "a" and PassWord "" this
                  // sets IsValidate to false.
                  this.IsValidate = !string.IsNullOrEmpty(this.UserName) && !string.IsNullOrEmpty(this.PassWord);
                  return result;
              }
          }

        /// <summary>
        /// 是否验证通过
        /// </summary>
          public bool IsValidate
          {
              get { return _isValidate; }
              set
              {
                  // Notifies only when the value differs, so repeated assignments of the same
                  // value raise no PropertyChanged.
                  bool oldValue = this._isValidate != value;

                  if (oldValue)
                  {
                      this._isValidate = value;

                      this.RaisePropertyChanged("IsValidate");
                  }
              }
          }

        #endregion 

        /// <summary>
        /// 账号
        /// </summary>
          public string UserName
          {
              get { return _userName; }
              set
              {
                  bool oldValue = this._userName != value;

                  if (oldValue)
                  {
                      this._userName = value;

                      this.RaisePropertyChanged("UserName");
                  }
              }
          }

        /// <summary>
          /// 登录密码
        /// </summary>
          public string PassWord
          {
              get { return _passWord; }
              set
              {
                  bool oldValue = this._passWord != value;

                  if (oldValue)
                  {
                      this._passWord = value;

                      this.RaisePropertyChanged("PassWord");
                  }
              }
          }


          protected override void SaveCommandExecute(System.Windows.Window win)
          {
              // Created before the try so the finally block can close it on every exit path,
              // including early returns.
              Zenmetra.Views.ProgressWindow pw = new Views.ProgressWindow("正在登录......");
              try
              {

                  // Stops before the progress window is shown or the API is called.
                  if (string.IsNullOrEmpty(this.UserName) || string.IsNullOrEmpty(this.PassWord))
                  {
                      MessageBoxHelper.ShowMessage("请填写账号/密码");
                      return;
                  }

                  pw.Show();

                  var api = YLApiService.LoginYLV2(this.UserName, this.PassWord);

                  // 1000 is the only success code. Otherwise Res and Data are joined with "|" into
                  // the shown message.
                  if (api.Res != 1000)
                  {
                      pw.Close();

                      MessageBoxHelper.ShowMessage(string.Concat("登录请求失败|", api.Res, "|", api.Data, "|返回登录失败"));
                      return;
                  }

                  // Packs the entered credentials so they can be serialized to JSON and encrypted
                  // below.
                  var yls = new YlSecrect();

                  yls.ClientId = this.UserName;

                  yls.ClientSecret = (this.PassWord);

                  string ApiLiense = "YL";

                  ShopLoader.ResolveShopDirectory(ApiLiense, this.UserName);

                  try
                  {

                      pw.Close();
                     
                      var shopBll = new Shop();
                      // A shop is identified by the pair of type "YL" and user name.
                      var currShop = shopBll.GetBy(ApiLiense, this.UserName);

                      /// 没有相应的店铺信息
                      if ((currShop == null) || (currShop.IsDeleted == true))
                      {
                          LoginInfo loginInfoo;

                          // A brand-new shop carries only type and identity. A deleted one is
                          // rebuilt from its existing record.
                          if (currShop == null)
                          {
                              loginInfoo = new LoginInfo();

                              loginInfoo.ShopType = ApiLiense;

                              loginInfoo.ShopIdent = this.UserName;
                          }
                          else
                          {

                              loginInfoo = new LoginInfo(currShop);
                          }

                        // Requires a session key of at least 16 characters. The first 16 and the
                        // remainder are passed as two separate arguments to AesEncrypt.
                        string key_16 = TradeSyncService.GetSessionKey().Substring(0, 16);
                        string endkey = TradeSyncService.GetSessionKey().Substring(16);

                        //要加密的字符 obj->json->base64

                        string strBase64yl = Zenmetra.Utility.Security.AesEncrypt(Newtonsoft.Json.JsonConvert.SerializeObject(yls), key_16, endkey);

                          // Registered as current before SessionKey, RefreshTime and ApiLicence
                          // are set on the same object.
                          ShopLoader.SetCurrentLogin(loginInfoo);

                          loginInfoo.SessionKey = "";
                          loginInfoo.RefreshTime = DateTime.Now;
                          loginInfoo.ApiLicence = "";


                        // CustomerCode carries the encrypted credential JSON for this shop type.
                        loginInfoo.CustomerCode = strBase64yl;


                          // Add returns the new id, which is written back so later lookups and
                          // ShopEdit see it.
                          int shopId = shopBll.Add(loginInfoo);

                          loginInfoo.ShopId = shopId;

                          this.LoginInfo = loginInfoo;

                          //添加发货地址
                          var csEdit = new Views.ShopEdit(ActionType.Initialize, loginInfoo);

                          csEdit.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;


                          // ShowDialog returns bool?, and only an explicit true reloads the shop.
                          var result = csEdit.ShowDialog();

                          if (result == true)
                          {
                              // Reloads the record so LoginInfo reflects what ShopEdit saved.
                              currShop = shopBll.GetBy(this.LoginInfo.ShopType, this.LoginInfo.ShopIdent);

                              this.LoginInfo = new LoginInfo(currShop);
                          }

                      }

                      // Also reached when an active shop already exists, in which case the dialog
                      // closes with LoginInfo unchanged.
                      win.DialogResult = true;

                      win.Close();
                  }
                  catch (System.Exception ex)
                  {
                      // This catch covers only the steps after a successful API call. Exceptions
                      // from LoginYLV2 or earlier leave the method after the finally block runs.
                      pw.Close();
                      MessageBoxHelper.ShowMessage("请重试登录");

                      LoginYLViewModel.log.Error("登录店铺过程中出现", ex);
                  }

              }
              finally
              {
                  pw.Close();
              }
          }

          /// <summary>
          /// Closes without setting DialogResult, so the caller sees no successful login.
          /// </summary>
          protected override void CloseCommandExecute(System.Windows.Window win)
          {
              win.Close();
          }

          public LoginYLViewModel()
          {
          }
    }
}
