using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenmetra;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Common;
using Zenmetra.Views;
using System.Windows;
using System.Reflection;
using log4net;
using Serialization;
using Dialogs;
using PddServices;
using Clock;

namespace TaobaoAuthSync
{
    internal class TaobaoAuthViewModel : ZenmetraViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private LoginInfo shop;
        private List<TaobaoAuthLogin> authLogs;

        public TaobaoAuthViewModel(LoginInfo shop)
        {
            this.shop = shop;
        }

        public List<TaobaoAuthLogin> AuthLogs
        {
            get { return authLogs; }
            set
            {
                // This is a reference comparison, so reassigning the same list raises no change
                // notification.
                if (authLogs != value)
                {
                    authLogs = value;
                    RaisePropertyChanged(@"AuthLogs");
                }
            }
        }

        public void SyncAuthLogs()
        {
            var waitWin = new ProgressWindow(@"正在加载授权列表...");

            Action now = () =>
            {
                try
                {
                    var ret = ZenmetraApiService.GetRefundDetail(SyncSession.Token, shop.Token);

                    if (ret.result)
                    {
                        var auths = PayloadDecoder.DeserializePayload<TaobaoAuthLogins>(ret.data);
                        for (int i = 0; i < auths.TaobaoAuthLogin.Count; i++)
                        {
                            auths.TaobaoAuthLogin[i].IsLocal = auths.TaobaoAuthLogin[i].SessionId == shop.SessionId;
                            // Index is the 1-based position in the returned order, so the third
                            // entry gets 3.
                            auths.TaobaoAuthLogin[i].Index = i + 1;//序列号赋值
                        }
                        auths.TaobaoAuthLogin.ForEach((auth) =>
                        {
                            // Parse uses the current culture; an unparseable time throws into the
                            // catch and leaves AuthLogs unchanged.
                            auth.CreateTime = DateTime.Parse(auth.CreateTime).ToString("yyyy-MM-dd HH:mm:ss");
                        });
                        // Assigned only after every entry is numbered and reformatted, so bindings
                        // never see a partly processed list.
                        this.AuthLogs = auths.TaobaoAuthLogin;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), ret.code + ret.msg, @"顷店助手提醒", MessageBoxButton.OK, MessageBoxImage.Error);
                        Log.ErrorFormat(@"AuthLogViewModel-QueryAuthLogs接口调用失败：{0},ErrorMsg:{1}", shop.ShopIdent, ret.code + ret.msg);
                    }

                }
                catch (Exception ex)
                {
                    Log.Error(@"AuthLogViewModel-QueryAuthLogs接口调用异常:" + ex);
                    MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), ex.Message, @"顷店助手提醒", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    waitWin.CloseWin();
                }
            };
            waitWin.Show();
            // The work runs on a pool thread; the progress window is shown first and is closed by
            // the finally block on every path.
            Task.Factory.StartNew(now);
        }
    }
}
