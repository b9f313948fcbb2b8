using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table HisMember (+v_HisMemberExtend).
    /// </summary>
    public class HisMemberInfo : Selectable
    {
        public string MemberAddr { set; get; } = "";
        public DateTime MemberBirthday { set; get; }
        public int MemberBuyFrequencyOneMonth { set; get; }
        public int MemberBuyFrequencyOneWeek { set; get; }
        public int MemberBuyFrequencyThreeMonth { set; get; }
        public string MemberCity { set; get; } = "";
        public string MemberCountry { set; get; } = "";
        public int MemberDelstate { set; get; }
        public string MemberDistrict { set; get; } = "";
        public string MemberEmail { set; get; } = "";
        public double MemberExp { set; get; }
        public DateTime MemberFirstBuyTime { set; get; }
        public int MemberGoodsNum { set; get; }
        public int MemberId { set; get; }
        public string MemberIdent { set; get; } = "";
        public double MemberIntegral { set; get; }
        public DateTime MemberLastBuyTime { set; get; }
        public DateTime MemberLastSMSSendTime { set; get; }
        public int MemberLevel { set; get; }
        public int MemberMessageOneMonth { set; get; }
        public int MemberMessageOneWeek { set; get; }
        public int MemberMessageThreeMonth { set; get; }
        public string MemberMobile { set; get; } = "";
        public string MemberName { set; get; } = "";
        public int MemberOrderNum { set; get; }
        public string MemberRemark { set; get; } = "";
        public int MemberScore { set; get; }
        public string MemberState { set; get; } = "";
        public string MemberTelephone { set; get; } = "";
        public string MemberType { set; get; } = "";
        public string MemberZip { set; get; } = "";
        public string Rank { set; get; } = "";
        public int RankID { set; get; }
        public int ShopId { set; get; }
        public string ShopIdent { set; get; } = "";
        public string MemberLastBuyTimeText { get { return MemberLastBuyTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string MemberTypeText { get { return ShopTypeInfo.ShopType2Cn(MemberType); } }
        public string IMImage { set; get; } = "";
        public int SendTimes { set; get; }
        public bool IsSendSMS { set; get; }
    }
}
