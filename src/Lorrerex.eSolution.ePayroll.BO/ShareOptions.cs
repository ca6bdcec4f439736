using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ShareOptions
    {
        public string COMPANYCODE { get; set; }
        public string COMPY_NAME { get; set; }
        public string CSOP { get; set; }
        public DateTime DATE_ESO { get; set; }
        public DateTime DATE_SOG { get; set; }
        public string EESOP { get; set; }
        public string EMP_NO { get; set; }
        public string ERIS { get; set; }
        public string GROSS_NQTE { get; set; }
        public string GROSS_SOG { get; set; }
        public string GRPID { get; set; }
        public string INC_NO { get; set; }
        public string MKT_VAL_ESO { get; set; }
        public string MKT_VAL_SOG { get; set; }
        public string NUM_SHARE_ACQ { get; set; }
        public string PRICE_SO { get; set; }
        public string RCB_NO { get; set; }
        public string REMARK1 { get; set; }
        public string REMARK2 { get; set; }
        public string SHARE_TYPE { get; set; }
        public string TYPE { get; set; }
        public string YEAR { get; set; }
    }
}
