using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CompanyCodeMapping
    {
        public CompanyCodeMapping()
        {
        }

        public string Code { get; set; } = string.Empty;
        public string ID { get; set; }
        public string SAPCompanyCode { get; set; } = string.Empty;
        public string SAPOfficeCode { get; set; } = string.Empty;

        public CompanyCodeMapping(string code, string sapCompanyCode, string sapOfficeCode)
        {
            Code = code;
            SAPCompanyCode = sapCompanyCode;
            SAPOfficeCode = sapOfficeCode;
        }
    }
}
