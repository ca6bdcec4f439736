using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class IRDX8A_OBJ
    {
        public string ADDR1 { get; set; }
        public string ADDR2 { get; set; }
        public string ADDR3 { get; set; }
        public string AV_RENT_EMPLOYEE { get; set; }
        public string AV_RENT_EMPLOYER { get; set; }
        public string BATCH_IND { get; set; }
        public string CAMERA { get; set; }
        public string COMPANYCODE { get; set; }
        public string DRIVER { get; set; }
        public string EMPCODE { get; set; }
        public string FURNITURE_INDICATOR { get; set; }
        public string FURNITURE_RENT { get; set; }
        public string FURNITURE_VALUE { get; set; }
        public string GOLFBAG { get; set; }
        public string ID { get; set; }
        public string NO_OF_DAY { get; set; }
        public string NO_OF_EMP_SHARE { get; set; }
        public DateTime OCCP_FROM { get; set; }
        public DateTime OCCP_TO { get; set; }
        public string PAGER { get; set; }
        public string POSTAL { get; set; }
        public string PUBLICUTILITIES { get; set; }
        public string REC_ID { get; set; }
        public string RESIDENCE_VALUE { get; set; }
        public string SERVANT { get; set; }
        public string SUITCASE { get; set; }
        public string TEL { get; set; }
        public string UPKEEP { get; set; }
        public string VALUE_OF_FURNITURE { get; set; }
        public string YEAR { get; set; }
    }
}
