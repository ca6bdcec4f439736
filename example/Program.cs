using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using SqlServerStandIn;

namespace ePayroll.Example
{
    /// <summary>
    /// Opens a DbConnect on the SQL Server stand-in, creates db/schema.sql, saves a bank and a
    /// company's account through the DAL and reads them back.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            DbConnect dbconn = new DbConnect();
            dbconn.dbConn = new SqlServerStandInConnection();
            dbconn.dbConn.Open();

            string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"));
            foreach (string statement in Regex.Split(schema, @"^\s*GO\s*$", RegexOptions.Multiline))
            {
                if (statement.Trim().Length > 0 && !dbconn.ExecuteNonQuery(statement, dbconn.dbTrans))
                    throw new Exception(dbconn.ErrMsg);
            }
            if (!dbconn.ExecuteNonQuery("INSERT INTO COUNTRIES (CountryCode, Country) VALUES ('MY', 'MALAYSIA')", dbconn.dbTrans))
                throw new Exception(dbconn.ErrMsg);

            Bank bank = new Bank();
            bank.ID = "MBB";
            bank.Bank_Branch = "KL01";
            bank.BankName = "Maybank";
            bank.Address.Country.Name = "MALAYSIA";
            new BankDAL().Insert(bank, dbconn);

            CompanyBank companybank = new CompanyBank();
            companybank.Bank.ID = "MBB";
            companybank.Bank.Bank_Branch = "KL01";
            companybank.AccountNo = "5140-1234-5678";
            companybank.Company.Code = "LRX";
            companybank.Company.CompanyCountry.Country.Name = "MALAYSIA";
            CompanyBankDAL companyBankDAL = new CompanyBankDAL();
            companyBankDAL.Insert(companybank, dbconn);

            Console.WriteLine("Countries:");
            foreach (DataRow row in new CountryDAL().LoadCodeandName(dbconn).Rows)
                Console.WriteLine("  " + row["CountryCode"] + " " + row["Country"]);

            Console.WriteLine("Banks of company LRX in MALAYSIA:");
            foreach (DataRow row in companyBankDAL.LoadbyCompanyandCountry(companybank.Company, dbconn).Rows)
                Console.WriteLine("  #" + row["ID"] + " " + row["BankName"] + " " + row["Bank_Branch"] + " account " + row["AccountNumber"]);
            return 0;
        }
    }
}
