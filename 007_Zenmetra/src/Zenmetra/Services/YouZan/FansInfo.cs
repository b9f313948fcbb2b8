/*
 * Holds five string values about one fan. Each value sits in a private backing field behind a
 * get/set property with no checks, so whatever is assigned, null included, is stored unchanged.
 */
namespace Zenmetra.Services.YouZan
{
    public class FansInfo
    {
        string fans_nickname_;
        public  string fans_nickname
        {
            get { return this.fans_nickname_; }
            set { this.fans_nickname_ = value; }
        }

        string fans_id_;
        public string fans_id
        {
            get { return this.fans_id_; }
            set { this.fans_id_ = value; }
        }
        string buyer_id_;
        public string buyer_id
        {
            get { return this.buyer_id_; }
            set { this.buyer_id_ = value; }
        }

        string fans_type_;
        public string fans_type
        {
            get { return this.fans_type_; }
            set { this.fans_type_ = value; }
        }

        string fans_weixin_openid_;
        public string fans_weixin_openid
        {
            get { return this.fans_weixin_openid_; }
            set { this.fans_weixin_openid_ = value; }
        }

        /// <summary>
        /// The parameterless constructor sets nothing, so every field stays null until its setter
        /// runs.
        /// </summary>
        public FansInfo() { }

    }


}
