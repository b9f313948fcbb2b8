using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Common.Models;

namespace Zenmetra.BLL
{
	/// <summary>
	/// 快递单号业务层：提供方法
	/// </summary>
	public class ImportTradeNo
	{
        /// <summary>
        /// Each instance creates its own data-layer object.
        /// </summary>
        private Zenmetra.DAL.ImportTradeNo dal = new Zenmetra.DAL.ImportTradeNo();
       
        #region  成员方法

        /// <summary>
        /// 删除快递单指定类型的所有单号
        /// </summary>
        /// <param name="dlyForm"></param>
        /// <returns></returns>
        public bool Remove(string dlyForm)
        {
            // Removes every number of the given form type; the two-argument overload removes only
            // one number.
            return dal.Remove(dlyForm);
        }

        /// <summary>
        /// 删除快递单指定类型和单号
        /// </summary>
        /// <param name="dlyNo"></param>
        /// <param name="dlyForm"></param>
        /// <returns></returns>
        public bool Remove(string dlyNo, string dlyForm)
        {
            return dal.Remove(dlyNo, dlyForm);
        }

        /// <summary>
        /// 获取所有导入单号
        /// </summary>
        /// <returns></returns>
        public List<DlyNoModel> Get()
        {
            return dal.Get();
        }

        /// <summary>
        /// 添加导入快递单号
        /// </summary>
        /// <returns></returns>
        /// <param name="model">导入快递单号实体</param>
        public int Add(DlyNoModel model)
        {
            // The int result comes straight from the data layer.
            return dal.Add(model);
        }
        #endregion  成员方法
    }
}
