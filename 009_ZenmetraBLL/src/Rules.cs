/*
 * Business layer for rules, passing every call to one DAL.Rules object created in the static
 * constructor. It covers reading all rules as a DataTable or a list, filtering by province, city
 * and area, existence checks, inserts, updates, status changes and several kinds of delete. GetBy
 * resolves a single rule from province, city and area names plus a form name. Reset saves a whole
 * list of UserDlyFormsInfo in one call. The overloads that take a MySqlTransaction pass it through
 * so the writes join the caller's transaction.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
using MySql.Data;
using MySql.Data.MySqlClient;
namespace Zenmetra.BLL
{
  /// <summary>
  /// Rules
  /// </summary>
  public class Rules
  {
    private static readonly Zenmetra.DAL.Rules dal;

    static Rules()
    {
      dal = new Zenmetra.DAL.Rules();
    }

    public DataTable GetDataTable()
    {
      return dal.GetDataTable();
    }

    /// <summary>
    /// 获得数据列表
    /// </summary>
    public List<RulesInfo> GetList()
    {
      return dal.GetList();
    }

    /// <summary>
    ///  获得数据列表
    /// </summary>
    public List<RulesInfo> GetList(string province, string city, string area)
    {
      return dal.GetList(province, city, area);
    }

    #region 子类需要的常用方法

    /// <summary>
    /// 规则已经存在返回当前结果
    /// </summary>
    public bool Exsist(RulesInfo model, out int rulesID)
    {
      // The two Exsist overloads differ only in what the out parameter gives back: the rule's id
      // or the whole existing rule. C# requires the DAL to assign the out value even when it
      // returns false.
      return dal.Exsist(model, out rulesID);
    }


    /// <summary>
    /// 规则已经存在返回当前结果
    /// </summary>
    public bool Exsist(RulesInfo model, out RulesInfo existingRule)
    {
      return dal.Exsist(model, out existingRule);
    }

    /// <summary>
    /// 新增
    /// </summary>
    public int Insert(RulesInfo model)
    {
      // Without a transaction Insert returns the DAL's int result; the transaction overload
      // returns a bool.
      return dal.Insert(model);
    }

    /// <summary>
    /// 新增
    /// </summary>
    public bool Insert(RulesInfo rule, MySqlTransaction trans)
    {
      return dal.Insert(rule, trans);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public int Update(RulesInfo model)
    {
      return dal.Update(model);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public int Update(RulesInfo rule, MySqlTransaction myTrans)
    {
      return dal.Update(rule, myTrans);
    }

    /// <summary>
    /// 更新启用状态
    /// </summary>
    public int UpdateStatus(RulesInfo model)
    {
      return dal.UpdateStatus(model);
    }

    /// <summary>
    /// This overload selects by an mdName string instead of a RulesInfo model.
    /// </summary>
    public int UpdateStatus(string mdName)
    {
      return dal.UpdateStatus(mdName);
    }

    /// <summary>
    /// 删除
    /// </summary>
    public bool Delete(int id)
    {
      return dal.Delete(id);
    }

    /// <summary>
    /// 删除
    /// </summary>
    public bool Delete(List<RulesInfo> ruleList)
    {
      return dal.Delete(ruleList);
    }

    /// <summary>
    /// 删除
    /// </summary>
    public int DelteByMDName(string mdName, int deleteBank)
    {
      // deleteBank is an int passed straight through; its meaning is set by the DAL.
      return dal.DelteByMDName(mdName, deleteBank);
    }
    #endregion

    /// <summary>
    /// 保存用户物流格式设置
    /// </summary>
    public int Reset(List<UserDlyFormsInfo> modelList)
    {
      return dal.Reset(modelList);
    }

    /// <summary>
    /// 根据省市区名称获取物流工具名称
    /// </summary>
    public RulesInfo GetBy(string provinceName, string cityName, string areaName, string formName)
    {
      return dal.GetBy(provinceName, cityName, areaName, formName);
    }

    /// <summary>
    /// 根据省市区名称获取物流工具名称
    /// </summary>
    public RulesInfo GetBy(string provinceName, string cityName, string areaName, string formName, MySqlTransaction trans)
    {
      return dal.GetBy(provinceName, cityName, areaName, formName, trans);
    }

    #region 打包未知市区时用到的方法

    /// <summary>
    /// Deletes by the same province, city and area triple that GetList filters on.
    /// </summary>
    public int Delete(string province, string city, string area)
    {
      return dal.Delete(province, city, area);
    }

    #endregion
  }
}
