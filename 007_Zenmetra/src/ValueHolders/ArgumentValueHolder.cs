/*
 * Pairs an untyped argument with an untyped value through two plain get/set properties, with no
 * checks or change notification.
 */
namespace ValueHolders
{
    internal class ArgumentValueHolder
    {
        private object _argument;
        private object _value;

        public object Argument
        {
            get { return _argument; }
            set { _argument = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
