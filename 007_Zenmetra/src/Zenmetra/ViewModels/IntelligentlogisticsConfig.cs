namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 智能物流配置
    /// IntelligentlogisticsType 选择的是那一家云服务
    /// UpdateTime 更新时间
    /// </summary>
    public class IntelligentlogisticsConfig
    {
        /// <summary>
        /// Holds the IntelligentlogisticsEnum value cast to int, stored as a plain number.
        /// </summary>
        public int IntelligentlogisticsType { get; set; }

        public long UpdateTime { get; set; }
    }

}
