/*
 * Keeps a session-wide list of API servers in random order, and sends page stay-time records in
 * the background. LoadServers fills the list in SyncSession only while it is still null, so later
 * calls reuse the stored order. RecordStayTime copies its arguments into a StayRecord and runs its
 * send on a new task.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Clock;
using PddServices;
using Resources2;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels.Models;

namespace ServerSync
{
    internal class ServerSyncJob
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        internal static void LoadServers()
        {
            try
            {
                List<ApiServers> users = SyncSession.GetApiServers();
                if (users == null)
                {
                    List<ApiServers> all = new Zenmetra.BLL.ApiServers().GetAll();
                    users = Shuffle(all);
                    SyncSession.SetApiServers(users);
                }

            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown; the session list stays null, so the next
                // call tries again.
                logger.Error(ResourceLookup.GetString2(227770) + ex.ToString());
            }

        }


        /// <summary>
        /// Consumes the input: each pass moves one random element into the new list, so the
        /// caller's list ends empty. With 3 items, indexes are drawn from 3, then 2, then 1
        /// remaining.
        /// </summary>
        internal static List<T> Shuffle<T>(List<T> list)
        {
            //创建产生随机数的类  
            Random ran = new Random();
            //用于存储随机排序后的列表  
            List<T> listNew = new List<T>();

            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                //产生一个随机位置，并获取该位置上的值  
                int rIndex = ran.Next(list.Count);
                listNew.Add(list[rIndex]);

                //删除原有位置上的值，避免产生重复  
                list.RemoveAt(rIndex);
            }

            return listNew;
        }

        internal static void TrackStatistic(StatisticEnums statistic)
        {
        }

        internal static void RecordStayTime(StatisticStayEnum funId, int stayTime, object describe, long sellerIdV2)
        {
            StayRecord record = new StayRecord();
            record.FunctionId = funId;
            record.StayTime = stayTime;
            // The cast accepts null but throws if describe is any other non-string type.
            record.Describe = (string)describe;
            record.SellerIdV2 = sellerIdV2;
            Action action = new Action(record.SendStayRecord);
            // The task is started but not awaited, so RecordStayTime returns before the send runs.
            new Task(action).Start();
        }

        private sealed class StayRecord
        {
            public StatisticStayEnum FunctionId;
            public int StayTime;
            public string Describe;
            public long SellerIdV2;

            public void SendStayRecord()
            {
                // Zero or negative stay times and a missing session token end the send with
                // nothing posted.
                if (this.StayTime <= 0)
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(SyncSession.Token))
                {
                    return;
                }
                ApiResult<string> apiResult = ZenmetraApiService.GetPageData((int)this.FunctionId, this.StayTime, this.Describe, this.SellerIdV2);
                if (!apiResult.result)
                {
                    // Only a false result flag is logged, with the returned code and message.
                    ServerSyncJob.logger.ErrorFormat(ResourceLookup.GetString2(338026), apiResult.code, apiResult.msg);
                }
            }
        }
    }
}
