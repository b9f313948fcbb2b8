namespace Zenmetra.Utility
{
    /// <summary>
    /// 公用提示文字。
    /// </summary>
    public static class Message
    {
        public const string TipTitle = "提示";
        public const string SaveFail = "保存失败！";
        public const string RequireCaption = "请输入名称！";
        public const string DeleteConfirmTitle = "删除确认";
        public const string DeleteConfirmMessage = "确定要删除选中的记录吗？";
    }
}
