using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ADDRESS_OBJ
    {
        public string ADDRESS1 { get; set; }
        public string ADDRESS2 { get; set; }
        public string ADDRESS3 { get; set; }
        public string ADDRESSTYPE { get; set; }
        public string COMPANY { get; set; }
        public string COUNTRY { get; set; }
        public string EMAIL { get; set; }
        public string EMP_NO { get; set; }
        public string FAXNUMBER { get; set; }
        public string HOMENO { get; set; }
        public string ID { get; set; }
        public string ISDEFAULT { get; set; }
        public string MOBILENO { get; set; }
        public string OFFICEEX { get; set; }
        public string OFFICEPHONE { get; set; }
        public string PERSON_NAME { get; set; }
        public string PHONENUMBER { get; set; }
        public string POSTAL { get; set; }
        public string RELATIONSHIP { get; set; }
        public string SPOUSE_NAME { get; set; }
        public string STATE { get; set; }
    }
}
