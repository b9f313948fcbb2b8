/*
 * Maps an integer to a Flags display label for IEnumNameHelper by casting it and switching on the
 * known colours.
 */
using System;

namespace Zenmetra.ViewModels
{
    public class FlagsHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            // The cast never checks range, so an undefined value like 99 reaches default and
            // returns "".
            Flags flags = (Flags)enumValue;
            string jumpSet = "";
            switch (flags)
            {
                case Flags.UN_LABEL:
                    jumpSet = "无标记";
                    break;
                case Flags.RED:
                    jumpSet = "线上抢修";
                    break;
                case Flags.YELLOW:
                    jumpSet = "查看其它单";
                    break;
                case Flags.GREEN:
                    jumpSet = "打打电话";
                    break;
                case Flags.BLUE:
                    jumpSet = "换货补偿";
                    break;
                // PINK returns an empty label, the same as unknown values.
                case Flags.PINK:
                    jumpSet = "";
                    break;
                default:
                    jumpSet = "";
                    break;
            }
            return jumpSet;
        }
    }
}
