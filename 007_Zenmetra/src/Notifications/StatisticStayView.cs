using System;
using Zenmetra.ViewModels.Models;


namespace Notifications
{
    partial class StatisticStayView
    {
        StatisticStayEnum stay;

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

        public void Notify(String LastMax)
        {
        }

    }
}
