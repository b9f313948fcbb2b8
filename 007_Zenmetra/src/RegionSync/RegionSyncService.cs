/*
 * Keeps an in-memory list of regions and can refresh the stored regions from the Top areas API.
 * The static constructor fills CachedRegions on first use of the class, and ContainsAnyRegionName
 * checks names against that list. ScheduleLoginSync runs SyncRegionsFromApi on a background task,
 * guarded by isSyncing, and each returned area is mapped into a RegionInfo before ResetRegions
 * receives the list.
 */
using System;
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using System.Threading.Tasks;
using Top.Api.Request;
using Top.Api.Response;
using Zenmetra.Utility;
using AppState;
using Gateway;
using LoginSupport;
using Clock;
using TradeSync4;
using RegionNameLookup;

namespace RegionSync
{
    internal class RegionSyncService
    {
       private static Zenmetra.BLL.Region regionBll;

       private static bool isSyncing;

       internal static List<RegionInfo> CachedRegions { get; set; }

       static RegionSyncService()
       {
           regionBll = new Zenmetra.BLL.Region();
           isSyncing = false;
           // Loaded once here; SyncRegionsFromApi writes through regionBll but does not reassign
           // this list.
           CachedRegions = regionBll.GetAll();
       }

        public RegionSyncService()
        {
        
        }

        internal static bool ContainsAnyRegionName(object first, object second, object third)
        {
            // Despite the name, all three names must be found; a single miss returns false.
            return CachedRegions.ContainsRegionName(first) && CachedRegions.ContainsRegionName(second) && CachedRegions.ContainsRegionName(third);
        }

        internal static void SyncRegionsFromApi(LoginInfo logininfo)
        {
            List<RegionInfo> regionlist = new List<RegionInfo>();
            AreasGetRequest areasget = new AreasGetRequest();
            areasget.Fields = "id,type,name,parent_id,zip";
            TopUseLogParams tulpar = new TopUseLogParams();
            tulpar.UserID = ShopLoader.GetLoginInfo().SubTaobaoUserNick;
            tulpar.UserIP = SyncSession.FetchResponseBody();
            tulpar.Ati = TradeSyncService.GetSessionKey();
            AreasGetResponse areasgetres = ShopSyncService.SharedStore.ExecuteWithSession<AreasGetResponse>(areasget, logininfo.SessionKey, tulpar);
            // On an API error the method returns before ResetRegions, so the stored regions stay
            // as they were.
            if (areasgetres.IsError)
            {
                return;
            }
            // When Areas is null or empty, ResetRegions still runs, with an empty list.
            if (areasgetres.Areas != null && areasgetres.Areas.Count > 0)
            {
                for (int i = 0; i < areasgetres.Areas.Count; i++)
                {
                    RegionInfo info = new RegionInfo();
                    // Convert.ToInt32 throws on a value outside the int range, which ends the sync
                    // before ResetRegions.
                    info.RegionId = Convert.ToInt32(areasgetres.Areas[i].Id);
                    info.Name = areasgetres.Areas[i].Name;
                    info.ParentId = Convert.ToInt32(areasgetres.Areas[i].ParentId);
                    info.Type = Convert.ToInt32(areasgetres.Areas[i].Type);
                    info.ZipCode = areasgetres.Areas[i].Zip;
                    regionlist.Add(info);
                }
            }
            regionBll.ResetRegions(regionlist);
        }

        internal static void ScheduleLoginSync(LoginInfo logininfo)
        {
            if (!isSyncing)
            {
                Action act = delegate()
                {
                    // The flag is raised inside the task, and the finally clears it even when the
                    // sync throws.
                    isSyncing = true;
                    try
                    {
                        SyncRegionsFromApi(logininfo);
                    }
                    finally
                    {
                        isSyncing = false;
                    }
                };
                Task.Factory.StartNew(act);
            }
        }
    }
}

namespace RegionNameLookup
{
   static class RegionListExtensions
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ContainsRegionName(this List<RegionInfo> templateInfos, object Name)
        {
              foreach (var item in templateInfos)
              {
                   // Only Name is trimmed and the match is case-sensitive, so " North" matches
                   // "North" but "north" does not; a non-string Name throws on the cast.
                   if (item.Name.Equals(((string)Name).Trim()))
                   {
                       return true;
                   }
              }
              return false;
        }
	}

}
