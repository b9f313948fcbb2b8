namespace Zenmetra.Helper {
    // The template codes that CNTemplateHelper names. The vendor's code values are not in the
    // repo: each constant holds its own name, so a code matches only when it is spelled so.
    /// <summary>
    /// 邮政面单模版编码
    /// </summary>
    public static class PostFormConsts {
        public const string EMS_REDUCED_LABEL_TEMPLATE = nameof(EMS_REDUCED_LABEL_TEMPLATE);
        public const string EMS_STANDARD_LABEL_TEMPLATE = nameof(EMS_STANDARD_LABEL_TEMPLATE);
        public const string EMS_STANDARD_PLUS_LABEL_TEMPLATE = nameof(EMS_STANDARD_PLUS_LABEL_TEMPLATE);
        public const string EMS_STANDARD_PLUS_OPENRECORD_LABEL_TEMPLATE = nameof(EMS_STANDARD_PLUS_OPENRECORD_LABEL_TEMPLATE);
        public const string FBA_THREE_IN_ONE_BAR_GPRINTER_48_22MM = nameof(FBA_THREE_IN_ONE_BAR_GPRINTER_48_22MM);
        public const string FBA_BAR_GPRINTER_48_22MM = nameof(FBA_BAR_GPRINTER_48_22MM);
        public const string FBA_GPRINTER_148x100MM = nameof(FBA_GPRINTER_148x100MM);
        public const string LabelTempalte_eub_210_95MM = nameof(LabelTempalte_eub_210_95MM);
        public const string LabelTemplate_E_98BARGPRI = nameof(LabelTemplate_E_98BARGPRI);
        public const string LabelTempalte_eub_227_95MM = nameof(LabelTempalte_eub_227_95MM);
        public const string PRINT_LIST = nameof(PRINT_LIST);
        public const string POSTMARK_LIST = nameof(POSTMARK_LIST);
        public const string LETTER_LIST = nameof(LETTER_LIST);
        public const string LetterFormP_E_B2I = nameof(LetterFormP_E_B2I);
    }
    /// <summary>
    /// 京邮面单模版编码
    /// </summary>
    public static class JDPostFormConsts {
        public const string JPlabel_4XA6_PostMark = nameof(JPlabel_4XA6_PostMark);
        public const string JPlabel_OrRLabelS2 = nameof(JPlabel_OrRLabelS2);
        public const string JPlabel_OrRLabelS3 = nameof(JPlabel_OrRLabelS3);
        public const string JPlabel_OrRLabelS4 = nameof(JPlabel_OrRLabelS4);
        public const string JPlabel_OrRLabelS5 = nameof(JPlabel_OrRLabelS5);
        public const string JPlabel_RARE_ZP_BG198100_1 = nameof(JPlabel_RARE_ZP_BG198100_1);
        public const string JPlabel_RARE_ZP_BG105x175_1 = nameof(JPlabel_RARE_ZP_BG105x175_1);
        public const string JPlabel_GPRINTER_98x210MM = nameof(JPlabel_GPRINTER_98x210MM);
        public const string JPlabel_GPRINTER_10x15MM = nameof(JPlabel_GPRINTER_10x15MM);
        public const string JPlabel_GPRINTER_10x10MM = nameof(JPlabel_GPRINTER_10x10MM);
        public const string JPlabel_E_98BARGPRI = nameof(JPlabel_E_98BARGPRI);
        public const string JPlabel_MZ_Postmark_160X228 = nameof(JPlabel_MZ_Postmark_160X228);
        public const string JPlabel_G_BaL_LS130x100MM = nameof(JPlabel_G_BaL_LS130x100MM);
        public const string JPlabel_OrRLabelS3_MC_MZ = nameof(JPlabel_OrRLabelS3_MC_MZ);
        public const string JPlabel_OrRLabelS1_MC_MZ = nameof(JPlabel_OrRLabelS1_MC_MZ);
    }
}
