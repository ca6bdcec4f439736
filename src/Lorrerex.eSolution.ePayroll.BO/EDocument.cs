using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EDocument
    {
        public string CompanyCode { get; set; }
        public string EmpNo { get; set; }
        public string FieldID { get; set; }
        public string FileContent { get; set; }
        public string FileExtension { get; set; }
        public string FileName { get; set; }
        public DateTime UPLOAD_DATE { get; set; }
        public string filesize { get; set; }
    }
}
