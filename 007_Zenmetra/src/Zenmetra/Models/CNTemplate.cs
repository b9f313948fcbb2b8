using System;
using System.Collections.Generic;

namespace Zenmetra.Models
{
    /// <summary>
    /// A Cainiao cloud-print standard template (loaded by CloudPrintTemplates.TemplateLoader, cached as JSON).
    /// </summary>
    public class CNTemplate
    {
        public string CpCode { get; set; }
        public string TemplateName { get; set; }
        public string TemplateUrl { get; set; }
        public long TemplateId { get; set; }
    }

    /// <summary>
    /// The seller's own Cainiao template, tied to a local courier (CodeId/Company) and a printer.
    /// </summary>
    public class CNMyTemplate : CNTemplate
    {
        public CNCustomTemplate CNCustomTemplate { get; set; }
        public int CodeId { get; set; }
        public string Company { get; set; }
        public string Printer { get; set; }
    }

    /// <summary>
    /// The custom area of a Cainiao template.
    /// </summary>
    public class CNCustomTemplate
    {
        public List<string> Keys { get; set; }
        public long CustomAreaId { get; set; }
        public string CustomAreaUrl { get; set; }
    }

    /// <summary>
    /// A locally kept custom Cainiao template (CNTemplateHelper stores the list as JSON).
    /// </summary>
    public class CNCustomerTemplate
    {
        public Guid Id { get; set; }
        public string TemplateName { get; set; }
        public string TemplateItem { get; set; }
        public DateTime UpdateTime { get; set; }
        public List<string> CheckNameList { get; set; }
        public int CorpId { get; set; }
        public string PrinterName { get; set; }
        public CNPoint Point { get; set; }
        public bool IsShowDlyLogo { get; set; }
        public int IndexID { get; set; }
    }

    public class CNPoint
    {
        public decimal Left { get; set; }
        public decimal Top { get; set; }
    }
}
