/*
 * Business layer for shops over a DAL.Shop object created for each instance. Add works as an
 * upsert keyed by ShopType and ShopIdent: a shop that already exists gets IsDeleted cleared and is
 * updated, and only a newly inserted shop goes through InitShop. InitShop seeds a new shop whose
 * IsTaoBao is true and IsCustomize is false with a tree of member groups, most of them with one
 * filter condition, and four spending ranks. GetModelList returns null when no DataSet or table
 * comes back.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
namespace Zenmetra.BLL
{
    /// <summary>
    /// 店铺表
    /// </summary>
	public class Shop
	{
        private readonly Zenmetra.DAL.Shop dal = new Zenmetra.DAL.Shop();
		public Shop()
		{}

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string shopType, string shopIdent)
        {
            return dal.Exists(shopType, shopIdent);
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
      public int Add(Zenmetra.Models.ShopInfo model)
      {
        // When a shop with the same ShopType and ShopIdent is found, its ShopId is reused and
        // IsDeleted is set to false, so a match that was marked deleted is brought back instead of
        // being inserted again.
        ShopInfo ShopInfo = this.dal.GetBy(model.ShopType, model.ShopIdent);
        if (ShopInfo != null)
        {
          model.ShopId = ShopInfo.ShopId;
          model.IsDeleted = false;
          // The existing-shop path skips InitShop, so default groups and ranks are not created a
          // second time.
          this.Update(model);
          return model.ShopId;
        }
        else
        {
          var shopid = this.dal.Add(model);
          // A result of zero or less is returned without calling InitShop.
          if (shopid > 0)
          {
            model.ShopId = shopid;
            this.InitShop(model);
          }
          return shopid;
        }
      }


        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Zenmetra.Models.ShopInfo model)
        {
            dal.Update(model);
        }


        public void UpdateByTime(Zenmetra.Models.ShopInfo model)
        {
          dal.UpdateByTime(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int shopId)
        {

            dal.Delete(shopId);
        }

        public void VirtualDelete(int shopId)
        {

          dal.VirtualDelete(shopId);
        }

        public void VirtualDeleteForYl(int shopId)
        {
          dal.VirtualDeleteForYl(shopId);
        }

        public Zenmetra.Models.ShopInfo GetBy(string shopType, string shopIdent)
        {
          return dal.GetBy(shopType, shopIdent);
        }
        
        public List<ShopInfo> GetBy(string shopType)
        {
          return dal.GetBy(shopType);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.ShopInfo GetModel(int ShopId)
        {
            return dal.GetModel(ShopId);
        }

        /// <summary>
        /// 修改淘宝店铺的OrderNo。
        /// </summary>
        public bool UpdateOrderNo(Zenmetra.Models.ShopInfo newModel, Zenmetra.Models.ShopInfo oldModel)
        {
            return dal.UpdateOrderNo(newModel, oldModel);
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }


        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<Zenmetra.Models.ShopInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);

            // Returns null when the DAL gives no DataSet or no tables; row mapping is done by the
            // DAL's DataTableToList.
            if (ds == null || ds.Tables.Count == 0)
                return null;

            return dal.DataTableToList(ds.Tables[0]);
        }


        public List<ShopInfo> GetNotDeletedList()
        {
            // Filters with the literal condition IsDeleted=0.
            return this.GetModelList("IsDeleted=0");
        }

        public void InitShop(ShopInfo shopInfo)
        {
          // A ShopId of -1 counts as a failed insert, and nothing is seeded.
          if (shopInfo.ShopId != -1)//新增成功
          {
            var shopId = shopInfo.ShopId;
            // Shops with IsCustomize set, or without IsTaoBao, get no default groups or ranks.
            if (!shopInfo.IsCustomize && shopInfo.IsTaoBao)//淘宝店铺
            {
              shopInfo.ShopId = shopId;

              #region 会员分组
              HisMemberGroupInfo hmgMode = new HisMemberGroupInfo();
              HisMemberGroup hmg = new HisMemberGroup();
              // parentID starts at -1 for the root group. It is then set to a new group's id
              // whenever later groups should hang under that group.
              int parentID = -1;
              int gid = -1;

              GroupConditionInfo gcMode = null;
              GroupCondition gc = null;

              #region 系统内置会员分组
              hmgMode = new HisMemberGroupInfo() { GroupName = "全部会员", GroupRemark = "全部会员", IsReadonly = false, ParentID = parentID, ShopID = shopId };
              // The root group gets no condition; its id becomes the parent of the next group.
              gid = hmg.Add(hmgMode);
              parentID = gid;
              #endregion

              #region 成功侧面分组
              hmgMode = new HisMemberGroupInfo() { GroupName = "成功交易的会员", GroupRemark = "成功交易的会员", 
                IsReadonly = false, ParentID = parentID, ShopID = shopId ,FilterSql = "OrderSuccess"};
              gid = hmg.Add(hmgMode);
              gcMode = new GroupConditionInfo() { Filed = "MemberOrderNum", GroupID = gid, Val = ">=|1" };
              // A new GroupCondition is made for each condition, and each one points to its group
              // through GroupID = gid, so hmg.Add must run first to supply that id. The Val
              // strings are stored as given.
              gc = new GroupCondition();
              gc.Add(gcMode);
              parentID = gid;
              #endregion

              #region 成功侧面分组下子分组
              hmgMode = new HisMemberGroupInfo() { GroupName = "只购买一次的会员", GroupRemark = "只购买一次的会员",
                IsReadonly = false, ParentID = parentID, ShopID = shopId, FilterSql = "OrderSuccess" };
              // The two children here use parentID but do not change it, so it still holds the
              // success group's id afterwards.
              gid = hmg.Add(hmgMode);
              gcMode = new GroupConditionInfo() { Filed = "MemberOrderNum", GroupID = gid, Val = "=|1" };
              gc = new GroupCondition();
              gc.Add(gcMode);

              hmgMode = new HisMemberGroupInfo() { GroupName = "重复消费的会员", GroupRemark = "重复消费的会员", 
                IsReadonly = false, ParentID = parentID, ShopID = shopId, FilterSql = "OrderSuccess" };
              gid = hmg.Add(hmgMode);
              gcMode = new GroupConditionInfo() { Filed = "MemberOrderNum", GroupID = gid, Val = ">|1" };
              gc = new GroupCondition();
              gc.Add(gcMode);
              #endregion

              #region 休眠侧面分组
              // parentID still holds the success group's id, so this dormant group sits under the
              // success group, not under the root. Its id then becomes the parent of the three
              // groups that follow.
              hmgMode = new HisMemberGroupInfo() { GroupName = "休眠用户", GroupRemark = "休眠用户",
                IsReadonly = false, ParentID = parentID, ShopID = shopId, FilterSql = "OrderSuccess" };
              gid = hmg.Add(hmgMode);
              gcMode = new GroupConditionInfo() { Filed = "MemberLastBuyTime", GroupID = gid, Val = "<=|M-3" };
              gc = new GroupCondition();
              gc.Add(gcMode);
              parentID = gid;
              #endregion

              #region 休眠侧面分组下子分组
              hmgMode = new HisMemberGroupInfo() { GroupName = "休眠超过三个月的用户", GroupRemark = "休眠超过三个月的用户",
                IsReadonly = false, ParentID = parentID, ShopID = shopId, FilterSql = "OrderSuccess" };
              gid = hmg.Add(hmgMode);
              gcMode = new GroupConditionInfo() { Filed = "MemberLastBuyTime", GroupID = gid, Val = "<=|M-3" }; 
              gc = new GroupCondition();
              gc.Add(gcMode);

              hmgMode = new HisMemberGroupInfo() { GroupName = "休眠超过六个月的用户", GroupRemark = "休眠超过六个月的用户",
                IsReadonly = false, ParentID = parentID, ShopID = shopId, FilterSql = "OrderSuccess" };
              gid = hmg.Add(hmgMode);
              gcMode = new GroupConditionInfo() { Filed = "MemberLastBuyTime", GroupID = gid, Val = "<=|M-6" }; 
              gc = new GroupCondition();
              gc.Add(gcMode);

              hmgMode = new HisMemberGroupInfo() { GroupName = "休眠超过一年的用户", GroupRemark = "休眠超过一年的用户",
                IsReadonly = false, ParentID = parentID, ShopID = shopId, FilterSql = "OrderSuccess" };
              gid = hmg.Add(hmgMode);
              gcMode = new GroupConditionInfo() { Filed = "MemberLastBuyTime", GroupID = gid, Val = "<=|Y-1" };
              gc = new GroupCondition();
              gc.Add(gcMode);
              #endregion
              #endregion

              #region 会员等级

              #region 会员等级的时间段值
              // Formatting Now and parsing it back drops the fraction of a second. After three
              // months are subtracted, ToShortDateString and Convert.ToDateTime, both using the
              // current culture, cut off the time of day, so 15:42:10 three months back becomes
              // midnight of that same day.
              DateTime dateMinValue = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
              dateMinValue = dateMinValue.AddMonths(-3);
              DateTime threeMonthAgo = Convert.ToDateTime(dateMinValue.ToShortDateString());
              #endregion

              #region 会员等级的值
              List<HisMemberSystemRankInfo> list = new List<HisMemberSystemRankInfo>();
              // The four ranks cover the spending ranges 0–100, 100–300, 300–500 and 500–99999999,
              // so neighbouring ranks share a boundary value. shopId is never -1 in this branch,
              // so every rank gets the shop's own id.
              HisMemberSystemRankInfo siMode = new HisMemberSystemRankInfo() 
              { RankName = "普通会员", RecencyFrom = threeMonthAgo, MonetaryMinValue = 0, MonetaryMaxValue = 100, ShopId = (shopId == -1) ? 0 : shopId, IsDefault = 0 };
              list.Add(siMode);

              siMode = new HisMemberSystemRankInfo() 
              { RankName = "高级会员", RecencyFrom = threeMonthAgo, MonetaryMinValue = 100, MonetaryMaxValue = 300, ShopId = (shopId == -1) ? 0 : shopId, IsDefault = 0 };
              list.Add(siMode);

              siMode = new HisMemberSystemRankInfo()
              { RankName = "VIP会员", RecencyFrom = threeMonthAgo, MonetaryMinValue = 300, MonetaryMaxValue = 500, ShopId = (shopId == -1) ? 0 : shopId, IsDefault = 0 };
              list.Add(siMode);

              siMode = new HisMemberSystemRankInfo()
              { RankName = "至尊VIP会员", RecencyFrom = threeMonthAgo, MonetaryMinValue = 500, MonetaryMaxValue = 99999999, ShopId = (shopId == -1) ? 0 : shopId, IsDefault = 0 };
              list.Add(siMode);

              HisMemberSystemRank hmsr = new HisMemberSystemRank();
              // All four ranks are saved in one call after the list is complete.
              hmsr.Add(list);

              #endregion
              #endregion
            }
          }
        }



	}
}
