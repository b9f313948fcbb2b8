/*
 * Holds an editable code and name pair for a drop-down list, and ToString returns the name, so
 * list controls that show items by ToString display the name.
 */
namespace Zenmetra.Helper
{
    /// <summary>
    /// 下拉列表子项类
    /// </summary>
    public class CodeNameListItem
    {
        private string code;
        private string name;

        public CodeNameListItem(string code, string name) {
            this.code = code;
            this.name = name;
        }

        public string Code {
            get {
                return code;
            }
            set {
                code = value;
            }
        }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }

        /// <summary>
        /// Returns null when the item was built with a null name.
        /// </summary>
        public override string ToString() {
            return Name;
        }
    }
}
