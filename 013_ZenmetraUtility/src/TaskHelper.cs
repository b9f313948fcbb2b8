using System.Threading.Tasks;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 批量后台任务共用的任务工厂。
    /// </summary>
    public static class TaskHelper
    {
        public static readonly TaskFactory factory = new TaskFactory();
    }
}
