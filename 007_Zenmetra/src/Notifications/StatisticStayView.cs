using System;
using Zenmetra.ViewModels.Models;


namespace Notifications
{
    partial class StatisticStayView
    {
        StatisticStayEnum stay;
        DateTime shown = DateTime.Now;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="stay"></param>
        public StatisticStayView(StatisticStayEnum stay)
        {
            // Init runs before stay is set, so it sees stay's default value.
            Init();
            this.stay = stay;
        }

        // Declared by the class's other piece, which is not in the repository; without it, the
        // call does nothing.
        partial void Init();

        /// <summary>
        /// Reports how long, in whole seconds, the window has been open, with the selected shop's
        /// seller id (0 without a main window or shop).
        /// </summary>
        public void Notify(String LastMax)
        {
            Zenmetra.ViewModels.LoginInfo shop = Zenmetra.MainWindow.ViewModel == null || Zenmetra.MainWindow.ViewModel.ShopsBinding == null ? null : Zenmetra.MainWindow.ViewModel.ShopsBinding.ShoplistSelectedItem;
            ServerSync.ServerSyncJob.RecordStayTime(stay, (int)(DateTime.Now - shown).TotalSeconds, LastMax, shop == null ? 0L : shop.SellerIdV2);
        }

    }
}
