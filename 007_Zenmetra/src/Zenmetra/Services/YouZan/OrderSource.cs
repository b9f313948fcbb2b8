/*
 * Carries one platform string through an unchecked get/set property; it stays null until set.
 */
namespace Zenmetra.Services.YouZan
{
    public class OrderSource
    {
        string platform_;
        public  string platform
        {
            get { return this.platform_; }
            set { this.platform_ = value; }
        }

        public OrderSource() { }
    }

    
}
