using System;
using Zenmetra.DAL;
using Zenmetra.Models;
namespace Zenmetra.BLL
{
	/// <summary>
	/// SMSent
	/// </summary>
	public class SMSent
	{
		private readonly Zenmetra.DAL.SMSent dal = new Zenmetra.DAL.SMSent();
		public SMSent()
		{}

        /// <summary>
        /// 清理短信记录
        /// </summary>
        public bool DeleteExpireSMS()
        {
            return dal.DeleteExpireSMS();
        }
	}
}
