/*
 * Carries one shop's record in plain settable properties with no logic: shopId, tagId and the four
 * time fields as long, the other numbers as int, and text as string.
 */
namespace Zenmetra.Services.MGJ
{
    public class XiaoDianShopInfo
    {

        public long created { get; set; }

        public long enterTime { get; set; }

        public int enterType { get; set; }

        public int isDeleted { get; set; }

        public int level { get; set; }

        public string logo { get; set; }

        public string name { get; set; }

        public long registerTime { get; set; }

        public long shopId { get; set; }

        public string shopSign { get; set; }

        public int shopTypeId { get; set; }

        public int source { get; set; }

        public int status { get; set; }

        public long tagId { get; set; }

        public string tags { get; set; }

        public int type { get; set; }

        public long updated { get; set; }

        /// <summary>
        /// Unlike shopId and tagId, userId is a 32-bit int.
        /// </summary>
        public int userId { get; set; }
    }
}
