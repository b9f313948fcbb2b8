/*
 * Forwards lookups, inserts, updates and record checks for shipping settings to a
 * DAL.ShippingSetting object created for each instance.
 */
using Zenmetra.DAL;
using Zenmetra.Models;
namespace Zenmetra.BLL
{
	/// <summary>
	/// ShippingSetting
	/// </summary>
	public class ShippingSetting
	{
        private readonly Zenmetra.DAL.ShippingSetting dal = new Zenmetra.DAL.ShippingSetting();
		public ShippingSetting()
		{}

        /// <summary>
        ///  得到一个对象实体
        /// </summary>
        public Zenmetra.Models.ShippingSettingInfo GetModel(int shopId)
        {
            return dal.GetModel(shopId);
        }


        /// <summary>
        /// 新增
        /// </summary>
        public int InsertModel(Zenmetra.Models.ShippingSettingInfo model)
        {
            // InsertModel and UpdateModel both return the DAL's int result unchanged.
            return dal.InsertModel(model);
        }


        /// <summary>
        /// 更新
        /// </summary>
        public int UpdateModel(Zenmetra.Models.ShippingSettingInfo model)
        {
            return dal.UpdateModel(model);
        }

        /// <summary>
        /// 使用前检查该表是否存在记录
        /// </summary>
        public bool ExsistRecord()
        {
            // The parameterless check asks about the table as a whole, while the overload passes a
            // model, so callers can check before choosing InsertModel or UpdateModel.
            return dal.ExsistRecord();
        }

        /// <summary>
        /// 使用前检查该表是否存在记录
        /// </summary>
        public bool ExsistRecord(ShippingSettingInfo model)
        {
            return dal.ExsistRecord(model);
        }
	}
}
