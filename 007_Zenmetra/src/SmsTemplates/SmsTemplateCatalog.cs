/*
 * Keeps six fixed lists of strings, each filled from ResourceLookup.GetString2 by numeric id when
 * the class is first used, and GetTemplatesByType picks the list that matches an SMSType through a
 * switch. Several ids recur across lists, so one string can sit in more than one of them.
 */
using System.Collections.Generic;
using Zenmetra.Models;
using Resources2;

namespace SmsTemplates
{
    class SmsTemplateCatalog
    {
        static List<string> AgentTypeBlackWords = new List<string>() { ResourceLookup.GetString2(262108), ResourceLookup.GetString2(262218), ResourceLookup.GetString2(262170) };
        static List<string> ServeMasterBlackWords = new List<string>() { ResourceLookup.GetString2(262108), ResourceLookup.GetString2(262218), ResourceLookup.GetString2(262122), ResourceLookup.GetString2(262170) };
        static List<string> ServeStaffBlackWords = new List<string>() { ResourceLookup.GetString2(262108), ResourceLookup.GetString2(262122), ResourceLookup.GetString2(262202), ResourceLookup.GetString2(262170) };
        static List<string> CommonHotBlackWords = new List<string>() { ResourceLookup.GetString2(262108), ResourceLookup.GetString2(262122), ResourceLookup.GetString2(262138), ResourceLookup.GetString2(262154), ResourceLookup.GetString2(262186), ResourceLookup.GetString2(262170) };
        static List<string> CommonBlackWords = new List<string>() { ResourceLookup.GetString2(262108), ResourceLookup.GetString2(262122), ResourceLookup.GetString2(262138), ResourceLookup.GetString2(262154), ResourceLookup.GetString2(262170) };
        /// <summary>
        /// The entry from id 262170 is the last item of all six lists.
        /// </summary>
        static List<string> MemberList = new List<string>() { ResourceLookup.GetString2(262234), ResourceLookup.GetString2(262248), ResourceLookup.GetString2(262260), ResourceLookup.GetString2(262170) };

        /// <summary>
        /// The returned list is the static field itself, so any Add or Remove by a caller changes
        /// what every later call for that type returns.
        /// </summary>
        public static List<string> GetTemplatesByType(SMSType agenttp)
        {
            List<string> blackwords;
            switch (agenttp)
            {
                case SMSType.Global:
                    blackwords = CommonBlackWords;
                    break;
                case SMSType.Common:
                    blackwords = CommonHotBlackWords;
                    break;
                case SMSType.ServiceStaff:
                    blackwords = ServeStaffBlackWords;
                    break;
                case SMSType.ServiceManage:
                    blackwords = ServeMasterBlackWords;
                    break;
                case SMSType.Agent:
                    blackwords = AgentTypeBlackWords;
                    break;
                case SMSType.Member:
                    blackwords = MemberList;
                    break;
                // An SMSType with no case gets a new empty list on each call, never null, so
                // callers can loop over the result without a check.
                default:
                    blackwords = new List<string>();                
                    break;
            }
            return blackwords;
        }	
    }
}
