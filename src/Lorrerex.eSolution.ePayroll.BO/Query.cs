using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Query
    {
        public string AccessQuery { get; set; }
        public string CompanyCode { get; set; }
        public string Country { get; set; }
        public string EndRowNo { get; set; }
        public string IsHideWage { get; set; }
        public string Page { get; set; } = string.Empty;
        public string Period { get; set; }
        public string PeriodIn { get; set; }
        public string QueryParamTRX { get; set; }
        public string StartRowNo { get; set; }
        public string UQuery { get; set; } = string.Empty;
        public string WQuery { get; set; }
        public string WageQuery { get; set; }
        public string XQuery { get; set; } = string.Empty;
        public string cQuery { get; set; }

        private const string KeyName = "ePayrollKey";
        private const string AuditKeyName = "ePayrollAuditKey";

        /// <summary>
        /// SQL text that reads an amount column: as it is when isEncrypt is not "T",
        /// else decrypted with the database's open symmetric key.
        /// </summary>
        public static string Decrypt(string column, string isEncrypt)
        {
            if (isEncrypt != "T")
                return column;
            return "CONVERT(DECIMAL(18, 2), CONVERT(VARCHAR(50), DECRYPTBYKEY(" + column + ")))";
        }

        public static string DecryptStringMax(string column, string isEncrypt)
        {
            if (isEncrypt != "T")
                return column;
            return "CONVERT(VARCHAR(MAX), DECRYPTBYKEY(" + column + "))";
        }

        public static string Decrypt_Audit(string column, string isEncrypt)
        {
            return DecryptStringMax(column, isEncrypt);
        }

        /// <summary>
        /// SQL text that writes a value: as it is when isEncrypt is not "T",
        /// else encrypted with the database's symmetric key.
        /// </summary>
        public static string Encrypt(string value, string isEncrypt)
        {
            if (isEncrypt != "T")
                return value;
            return "ENCRYPTBYKEY(KEY_GUID('" + KeyName + "'), CONVERT(VARCHAR(50), " + value + "))";
        }

        public static string EncryptStringMax(string value, string isEncrypt)
        {
            if (isEncrypt != "T")
                return value;
            return "ENCRYPTBYKEY(KEY_GUID('" + KeyName + "'), CONVERT(VARCHAR(MAX), " + value + "))";
        }

        public static string Encrypt_Audit(string value, string isEncrypt)
        {
            if (isEncrypt != "T")
                return value;
            return "ENCRYPTBYKEY(KEY_GUID('" + AuditKeyName + "'), CONVERT(VARCHAR(MAX), " + value + "))";
        }
    }
}
