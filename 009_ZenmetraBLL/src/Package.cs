/*
 * Business-layer facade over package data: most methods pass their arguments unchanged to one
 * shared DAL.Package object and return its result. GetModelList fetches a DataSet and converts its
 * first table through DataTableToList, which asks the DAL to map each row and drops rows that map
 * to null. AddTradeToPackage folds one trade's amounts and remarks into a package in memory before
 * handing both objects to the DAL. Overloads that take a MySqlTransaction let the caller group
 * several writes under a transaction it owns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using MySql.Data.MySqlClient;

namespace Zenmetra.BLL
{
  public class Package
  {
    /// <summary>
    /// Static and readonly, so every Package instance shares this one DAL object.
    /// </summary>
    private static readonly DAL.Package dal = new DAL.Package();
    public bool Exists(long packageId)
    {
      return dal.Exists(packageId);
    }

    public bool ExistsDlyBillNo(string strWhere)
    {
      return dal.ExistsDlyBillNo(strWhere);
    }

    public long Add(PackageInfo model)
    {
      return dal.Add(model);
    }
    public long Add(PackageInfo model, MySqlTransaction trans)
    {
      return dal.Add(model, trans);
    }

    public bool Update(PackageInfo model)
    {
      return dal.Update(model);
    }

    public bool UpdateDlyBillNo(PackageInfo model)
    {
      return dal.UpdateDlyBillNo(model);
    }

    public bool UpdatePrintNo(PackageInfo model)
    {
      return dal.UpdatePrintNo(model);
    }

    /// <summary>
    /// trans defaults to null, so the same call works with or without an outer transaction.
    /// </summary>
    public bool UpdateIssueStatus(long packageId, IssueStatus issueStatus, MySqlTransaction trans = null)
    {
        return dal.UpdateIssueStatus(packageId, issueStatus,trans);
    }

    public bool SimpleUpdate(PackageInfo model)
    {
      return dal.SimpleUpdate(model);
    }

    public void Update(PackageInfo model, MySqlTransaction trans)
    {
      dal.Update(model, trans);
    }

    public bool Update(List<PackageInfo> list)
    {
      return dal.Update(list);
    }

    /// <summary>
    /// Delete passes false as the DAL's second argument while both VirtualDelete overloads pass
    /// true, so the two paths differ only in that flag.
    /// </summary>
    public bool Delete(long packageId)
    {
      return dal.Delete(packageId, false);
    }

    public bool DeleteList(string packageIdlist)
    {
      return dal.DeleteList(packageIdlist);
    }

    public List<long> GetPackageIdsByMergedId(long mergedId, MySqlTransaction trans=null)
    {
        return dal.GetPackageIdsByMergedId(mergedId,trans);
    }

    public bool VirtualDelete(long packageId)
    {
      return dal.Delete(packageId, true);
    }

    public bool VirtualDelete(long[] packageIds)
    {
      return dal.Delete(packageIds, true);
    }

    public bool RevertDelete(long[] packageIds)
    {
      return dal.RevertDelete(packageIds);
    }

    public PackageInfo GetModel(long packageId)
    {
      return dal.GetModel(packageId);
    }

    public List<PackageInfo> GetByMergedId(long mergedId)
    {
      return dal.GetByMergedId(mergedId);
    }

    public List<PackageInfo> AdvancedSearch(string strWherePackage, string strWherePackageItem)
    {
      return dal.AdvancedSearch(strWherePackage, strWherePackageItem);
    }

    /// <summary>
    /// GetList always queries with SMSType.MangoHetong; GetModelList and GetPackageCount let the
    /// caller choose another type.
    /// </summary>
    public DataSet GetList(string strWhere)
    {
      return dal.GetList(strWhere,SMSType.MangoHetong);
    }
    public int GetPackageCount(string strWhere, bool hasSent, SMSType smsType = SMSType.MangoHetong)
    {
      return dal.GetPackageCount(strWhere, hasSent, smsType);
    }
    public List<PackageInfo> GetModelList(string strWhere,SMSType smsType=SMSType.MangoHetong)
    {
      DataSet ds = dal.GetList(strWhere, smsType);
      // Only the first table of the returned DataSet is converted.
      return DataTableToList(ds.Tables[0]);
    }

    /// <summary>
    /// Returns an empty list, never null, when the table has no rows; rows that DataRowToModel maps
    /// to null are skipped, so the list can be shorter than dt.Rows.Count.
    /// </summary>
    public List<PackageInfo> DataTableToList(DataTable dt)
    {
      List<PackageInfo> modelList = new List<PackageInfo>();
      int rowsCount = dt.Rows.Count;
      if (rowsCount > 0)
      {
        for (int i = 0; i < rowsCount; i++)
        {
          PackageInfo model = dal.DataRowToModel(dt.Rows[i]);
          if (model != null)
          {
            modelList.Add(model);
          }
        }
      }
      return modelList;
    }

    /// <summary>
    /// 获得数据列表
    /// </summary>
    public DataSet GetAllList()
    {
      // The empty filter still goes through GetList, so the MangoHetong type applies here too.
      return GetList("");
    }

    /// <summary>
    /// 生成订单表数据，用于合并及拆分订单。
    /// </summary>
    public int CreatePackage(List<Tuple<string, TradeInfo>> tradeList,
      Dictionary<int, List<TradeInfo>> dictGroupResults)
    {
      return dal.CreatePackage(tradeList, dictGroupResults);
    }

    /// <summary>
    /// Changes packageInfo before the DAL call, so its in-memory totals stay changed even when the
    /// DAL returns false. A remark gets the full-width separator "；" only when the package already
    /// has text: an empty SellerRemark plus "a" gives "a", while "x" plus "a" gives "x；a".
    /// Convert.ToDecimal turns a null into 0 but throws on text that is not a number.
    /// </summary>
    public bool AddTradeToPackage(PackageInfo packageInfo, TradeInfo tradeInfo)
    {
      packageInfo.GoodsAmount += tradeInfo.GoodsAmount;

      packageInfo.SellerRemark += (string.IsNullOrEmpty(packageInfo.SellerRemark) ? "" : "；")
        + tradeInfo.SellerRemark;
      packageInfo.BuyerRemark += (string.IsNullOrEmpty(packageInfo.BuyerRemark) ? "" : "；")
        + tradeInfo.BuyerRemark;
      packageInfo.PostFee += Convert.ToDecimal(tradeInfo.PostFee);
      packageInfo.DiscountFee += Convert.ToDecimal(tradeInfo.DiscountFee);
      packageInfo.TotalCash += Convert.ToDecimal(tradeInfo.TotalCash);
      // SellerRecv is increased by the trade's SellerRecvRefund value.
      packageInfo.SellerRecv += Convert.ToDecimal(tradeInfo.SellerRecvRefund);
      packageInfo.PayFeeTotal += Convert.ToDecimal(tradeInfo.PayFeeTotal);
      packageInfo.GoodsMoney += Convert.ToDecimal(tradeInfo.GoodsMoney);
      packageInfo.BuyerRecvRefund += Convert.ToDecimal(tradeInfo.BuyerRecvRefund);
      packageInfo.CodFee += Convert.ToDecimal(tradeInfo.CodFee);

      return dal.AddTradeToPackage(packageInfo, tradeInfo);
    }

    /// <summary>
    /// 拆分订单之后的结果保存入库
    /// </summary>
    public bool SaveSplitResult(List<PackageInfo> list)
    {
      return dal.SaveSplitResult(list);
    }

    /// <summary>
    /// 合并订单，将多个订单的数据合并之后保存进入库
    /// </summary>
    public bool MergePackages(PackageInfo mergedPack, List<PackageInfo> delPacks)
    {
      return dal.MergePackages(mergedPack, delPacks);
    }

    /// <summary>
    /// 清理已经作废并且也打印了的订单
    /// </summary>
    public void CleanPackage()
    {
      dal.CleanPackage();
    }

    public void SyncPackageSuccStatus()
    {
      dal.SyncPackageSuccStatus();
    }

  }
}
