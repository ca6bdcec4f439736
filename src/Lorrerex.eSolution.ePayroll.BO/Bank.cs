using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Bank
    {
        public Bank()
        {
            Address = new Address();
            Country = new Country();
            CurrencyCode = new Code();
            Employee = new Employee();
        }

        public string AccountNoLengh { get; set; }
        public Address Address { get; set; }
        public string Address4 { get; set; }
        public double Amount { get; set; }
        public string AutoID { get; set; }
        public string B_Country { get; set; }
        public string B_bank_addr1 { get; set; }
        public string B_bank_addr2 { get; set; }
        public string B_bank_addr3 { get; set; }
        public string B_bank_swiftcode { get; set; }
        public string B_party_identifier { get; set; }
        public string BankName { get; set; }
        public string Bank_Ac_No { get; set; }
        public string Bank_Branch { get; set; }
        public string Bank_ID { get; set; }
        public string Ben_bank_ac_name { get; set; }
        public string Beneficiary { get; set; }
        public string CheckAccountNo { get; set; }
        public Country Country { get; set; }
        public string Curr_Code { get; set; }
        public Code CurrencyCode { get; set; }
        public string Descr4 { get; set; }
        public Employee Employee { get; set; }
        public string IBG_BANKCODE { get; set; }
        public string ID { get; set; }
        public string ID_Number { get; set; }
        public string ID_Type { get; set; }
        public string Iban_bic { get; set; }
        public string Inter_Bank_Addr1 { get; set; }
        public string Inter_Bank_Addr2 { get; set; }
        public string Inter_Bank_Addr3 { get; set; }
        public string Inter_bank_ctry { get; set; }
        public string Inter_bank_name { get; set; }
        public string Inter_bank_party_id { get; set; }
        public string Inter_bank_route_mtd { get; set; }
        public string Inter_bank_swiftcod { get; set; }
        public string Is_Default { get; set; }
        public string Is_Delete { get; set; }
        public Monetary Monetary { get; set; }
        public string Multi_Curr_Flag { get; set; }
        public string Officer { get; set; }
        public string Particular { get; set; }
        public double Percent_ { get; set; }
        public string Receiver_bank_name { get; set; }
        public string Reference_no { get; set; }
        public string Route_mtd { get; set; }
        public string TransactionID { get; set; }
    }
}
