/*
 * Tests MultiCurrencyDAL, whose methods each take a connection and a dictionary of named values.
 * The tests cover settlement accounts, payslip reads for lines, totals, currencies, banks,
 * messages and leave, the saved-payslip table, a payment report and a pivot report. Each test
 * seeds tables with StandInDatabase.Execute, calls one or more methods on the same connection, and
 * mostly checks dbconn.ErrMsg after each call. Several tests pass lists already joined by quote,
 * comma, quote, or an employee number holding an apostrophe. The leave and total tests trace
 * figures the DAL derives from several rows, not just copies.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class MultiCurrencyDALTests
    {
        /// <summary>
        /// Builds the settlement values for company LRX, bank MBB branch KL01 and currency USD.
        /// Only SettlementAcNo varies, and the reads and the delete pass null for it.
        /// </summary>
        private static Dictionary<string, object> Settlement(string acNo)
        {
            return new Dictionary<string, object>
            {
                { "Country", "MY" }, { "CompanyCode", "LRX" }, { "BankCode", "MBB" }, { "BankBranch", "KL01" },
                { "SettlementAcNo", acNo }, { "CurrencyCode", "USD" }, { "SwiftCode", "MBBEMYKL" }, { "BankAddress", "KL" }, { "Query", "" }
            };
        }

        [Fact]
        public void SettlementSaveUpdateGetAndDelete()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The bank name is stored with a trailing space, and every result below shows it
            // without that space.
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, BANKNAME) VALUES ('MBB', 'KL01', 'Maybank ')");
            MultiCurrencyDAL dal = new MultiCurrencyDAL();
            dal.Settlement_Save(dbconn, Settlement("111"));
            // Updates the same keys to account 222 after saving account 111.
            dal.Settlement_Update(dbconn, Settlement("222"));

            DataTable dt = dal.Settlement_GetBy_CompanyCode(dbconn, Settlement(null));

            Assert.Equal("", dbconn.ErrMsg);
            // One row holding 222 shows the update replaced the saved account rather than adding a
            // second.
            Assert.Single(dt.Rows);
            Assert.Equal("Maybank", dt.Rows[0]["BankName"]);
            Assert.Equal("222", dt.Rows[0]["SettlementAcNo"]);
            // BankCode_BankName is the bank code followed by the trimmed name in square brackets.
            Assert.Equal("MBB [Maybank]", dt.Rows[0]["BankCode_BankName"]);
            // DataValueField joins bank code, name, account, address, branch, currency and SWIFT
            // code with | separators. Note that the address comes before the branch.
            Assert.Equal("MBB|Maybank|222|KL|KL01|USD|MBBEMYKL", dt.Rows[0]["DataValueField"]);
            dal.Settlement_Delete(dbconn, Settlement(null));
            Assert.Empty(dal.Settlement_GetBy_CompanyCode(dbconn, Settlement(null)).Rows);
        }

        [Fact]
        public void PaySlipReadsTheEmployeesTransactionsBanksAndMessages()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // EMP_NAME is stored with a trailing space.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, PAY_GROUP, NEW_IC, MESSAGE1, FCURR_CODE) VALUES ('E1', 'Ali ', 'LRX', 'PG', '800101', 'Hi', 'USD')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, NEW_SALARY) VALUES ('E1', '202401', 3000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, START_DATE, END_DATE, WEEKNUMBER) VALUES ('PG', '202401', '2024-01-01', '2024-01-31', '0')");
            // Cycle M has two rows: BASIC at exchange rate 4.5, and NETT_WAGE at rate 1.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, TRANSTYPE, AMT_EE, AMT_ER, TRIAL_RUN, EXCHANGE_RATE, FCURR_CODE, CURR_CODE) VALUES "
                + "('E1', '202401', 'M', 'BASIC', 'WAGES', 3000, 0, 'F', 4.5, 'USD', 'MYR'), ('E1', '202401', 'M', 'NETT_WAGE', 'WAGES', 2800, 0, 'F', 1, 'USD', 'MYR')");
            // TRANSACTIONID '1' here pairs with TRXID 1 in BANKTRX. That pairing is what gives the
            // bank row its receiver name.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, TRANSACTIONID, RECEIVER_BANK_NAME) VALUES ('E1', '1', 'Maybank')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, TRXID, PERIOD, CYCLE, BANK_AC_NO, TRAN_AMT, BANK_AMT, EX_RATE, CURR_CODE, BANK_ID) VALUES ('E1', 1, '202401', 'M', '111 ', 2800, 622.22, 4.5, 'USD', 'MBB')");
            // The same parameters serve all four payslip reads below.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "EmpList", "E1" }, { "Cycles", "M" }, { "LoginPeriod", "202401" }, { "PayCycle", "M" }, { "CompanyCode", "LRX" }, { "Query", "" }, { "PayslipMsg", "0" }
            };
            MultiCurrencyDAL dal = new MultiCurrencyDAL();

            DataTable dt = dal.PaySlip_Get(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            // Only BASIC comes back as a payslip line, labelled BASIC SALARY with sort 10.
            // NETT_WAGE is not listed as a line.
            Assert.Single(dt.Rows);
            Assert.Equal("BASIC SALARY", dt.Rows[0]["PAYCODE"]);
            Assert.Equal(10, System.Convert.ToInt32(dt.Rows[0]["SORT"]));
            // The name is trimmed, and IC comes from NEW_IC.
            Assert.Equal("Ali", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("800101", dt.Rows[0]["IC"]);
            // 4.5 is the BASIC row's EXCHANGE_RATE, not the 1 on the NETT_WAGE row.
            Assert.Equal(4.5m, System.Convert.ToDecimal(dt.Rows[0]["EXCHANGE_RATE"]));
            // The period dates from PGRP_TRX come back as day-month-year text.
            Assert.Equal("01-01-2024", dt.Rows[0]["S_START_DATE"]);
            Assert.Equal("31-01-2024", dt.Rows[0]["OT_END_DATE"]);
            DataTable bank = dal.PaySlip_Get_Bank(dbconn, param);
            Assert.Equal("", dbconn.ErrMsg);
            // The account number is trimmed in the same way as the name.
            Assert.Equal("111", bank.Rows[0]["BANK_AC_NO"]);
            Assert.Equal(2800m, System.Convert.ToDecimal(bank.Rows[0]["TRAN_AMT"]));
            Assert.Equal("Maybank", bank.Rows[0]["BankName"]);
            Assert.Equal("Hi", dal.PaySlip_Get_Message(dbconn, param).Rows[0]["MESSAGE1"]);
        }

        [Fact]
        public void PaySlipTotalTurnsTheEmployeesStatutoryRowsIntoColumns()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // CPFEMP carries foreign amounts at rate 4: -150 × 4 = -600 for the employee and 127.5
            // × 4 = 510 for the employer.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, AMT_EE, AMT_ER, FAMOUNT_EE, FAMOUNT_ER, EXCHANGE_RATE, TRIAL_RUN) VALUES "
                + "('E1', '202401', 'M', 'GROSS_WAGE', 3000, 0, 0, 0, 1, 'F'), ('E1', '202401', 'M', 'CPFEMP', -600, 510, -150, 127.5, 4, 'F'), "
                + "('E1', '202401', 'M', 'NETT_WAGE', 2400, 0, 0, 0, 1, 'F'), ('E1', '202401', 'M', 'CDAC', -3, 0, -1, 0, 3, 'F'), ('E1', '202401', 'M', 'BASIC', 3000, 0, 0, 0, 1, 'F')");
            Dictionary<string, object> param = new Dictionary<string, object> { { "EmpList", "E1" }, { "Cycles", "M" }, { "LoginPeriod", "202401" } };

            DataTable dt = new MultiCurrencyDAL().PaySlip_Get_Total(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            // The five rows fold into one row per employee, with each pay code's amounts in their
            // own columns.
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("E1", row["EMPCODE"]);
            Assert.Equal(3000m, System.Convert.ToDecimal(row["GrossSalary"]));
            Assert.Equal(2400m, System.Convert.ToDecimal(row["NetSalary"]));
            Assert.Equal(-600m, System.Convert.ToDecimal(row["EmployeeCPF"]));
            Assert.Equal(-150m, System.Convert.ToDecimal(row["EmployeeCPF_F"]));
            Assert.Equal(510m, System.Convert.ToDecimal(row["EmployerCPF"]));
            Assert.Equal(127.5m, System.Convert.ToDecimal(row["EmployerCPF_F"]));
            // CPF_Ex takes the exchange rate of the CPFEMP row.
            Assert.Equal(4m, System.Convert.ToDecimal(row["CPF_Ex"]));
            Assert.Equal(-3m, System.Convert.ToDecimal(row["CDAC"]));
            // No EPF row was seeded, yet EmployeeEPF reads as 0. Convert.ToDecimal therefore
            // receives a number, not DBNull.
            Assert.Equal(0m, System.Convert.ToDecimal(row["EmployeeEPF"]));
        }

        [Fact]
        public void TPaySlipSaveThenClearByEmployeeList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            MultiCurrencyDAL dal = new MultiCurrencyDAL();
            // TPAYSLIP is given as hex text, and the PayCycle value fills the CYCLE column.
            dal.PaySlip_TPaySlip_Save(dbconn, new Dictionary<string, object>
            {
                { "EMPCODE", "E1" }, { "PERIOD", "202401" }, { "PayCycle", "M" }, { "PAYSLIP", "P" }, { "USERID", "U" }, { "TPAYSLIP", "0x2550" }
            });
            Assert.Equal("", dbconn.ErrMsg);
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM TPAYSLIP", false, ref dt);
            // The hex text comes back as the two bytes 0x25 and 0x50.
            Assert.Equal(new byte[] { 0x25, 0x50 }, dt.Rows[0]["TPAYSLIP"]);
            Assert.Equal("M", dt.Rows[0]["CYCLE"]);

            // ClearMethod 2 clears the rows of the employees in EmpList for the login period and
            // pay cycle.
            dal.PaySlip_TPaySlip_Clear(dbconn, new Dictionary<string, object> { { "ClearMethod", "2" }, { "LoginPeriod", "202401" }, { "PayCycle", "M" }, { "EmpList", "E1" } });

            Assert.Equal("", dbconn.ErrMsg);
            dt = new DataTable();
            dbconn.FillTable("SELECT * FROM TPAYSLIP", false, ref dt);
            Assert.Empty(dt.Rows);
        }

        [Fact]
        public void PaySlipLeaveGivesTheWagesInTitleCaseAndTheLeaveOfTheCodesInTheList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            // Gross wage is 2900 in January and 3000 in February. Nett wage appears only in
            // February, at 2800.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, AMT_EE, AMT_ER, TRIAL_RUN) VALUES "
                + "('E1', '202401', 'M', 'GROSS_WAGE', 2900, 0, 'F'), ('E1', '202402', 'M', 'GROSS_WAGE', 3000, 0, 'F'), ('E1', '202402', 'M', 'NETT_WAGE', 2800, 0, 'F')");
            // Annual leave taken to date is 1 in January and 3 in February. SICK is seeded but is
            // not in the Leave list.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_LVTX (EMPCODE, LEAVE_CODE, [YEAR], [MONTH], TXENTITLE, TXTAKE, TXBALANCE) VALUES "
                + "('E1', 'ANNU', 2024, 1, 14, 1, 13), ('E1', 'ANNU', 2024, 2, 14, 3, 11), ('E1', 'SICK', 2024, 2, 10, 2, 8)");
            // Leave lists codes separated by a comma and a space. MATE has no seeded rows.
            Dictionary<string, object> param = new Dictionary<string, object> { { "EmpList", "E1" }, { "Cycles", "M" }, { "LoginPeriod", "202402" }, { "Leave", "ANNU, MATE" } };

            DataTable dt = new MultiCurrencyDAL().PaySlip_Get_Leave(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            // NETT PAY stays upper case while the wage row reads Gross Wage. No row appears for
            // SICK or for MATE.
            Assert.Equal(new[] { "NETT PAY", "Gross Wage", "Annual Leave" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["LEAVE_DESC"]));
            // The YTD gross wage is 2900 + 3000 = 5900.
            Assert.Equal(5900m, System.Convert.ToDecimal(dt.Rows[1]["YTD"]));
            // CUR_MTH 2 matches February's taken-to-date 3 minus January's 1.
            Assert.Equal(2m, System.Convert.ToDecimal(dt.Rows[2]["CUR_MTH"]));
            // BALANCE is February's TXBALANCE of 11.
            Assert.Equal(11m, System.Convert.ToDecimal(dt.Rows[2]["BALANCE"]));
        }

        [Fact]
        public void TTPaymentReportQueryEmpTrxTakesTheServiceRowOfTheReportsPeriodOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, FCURR_CODE) VALUES ('E1', 'Ali', 'USD')");
            // There are two service rows, May and June, and the report period is June.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('E1', '202405'), ('E1', '202406')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, TRXID, PERIOD, CYCLE, BANK_AMT, CURR_CODE) VALUES ('E1', 1, '202406', 'M', 1800, 'USD')");
            // Cycle is comma-separated without quotes here.
            Dictionary<string, object> param = new Dictionary<string, object> { { "Period", "202406" }, { "Cycle", "M,E" } };

            DataTable dt = new MultiCurrencyDAL().TTPaymentReport_QueryEmpTrx(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            // A single row shows the May service row does not add a second one.
            Assert.Single(dt.Rows);
            // NETT_WAGE is the BANK_AMT of 1800 from BANKTRX.
            Assert.Equal(1800m, System.Convert.ToDecimal(dt.Rows[0]["NETT_WAGE"]));
        }

        [Fact]
        public void PaySlipLeaveOfJanuaryTakesTheLeaveTakenSoFarAsThisMonths()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            // January has no earlier month, so its 2 days taken to date all count as this month's.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_LVTX (EMPCODE, LEAVE_CODE, [YEAR], [MONTH], TXENTITLE, TXTAKE, TXBALANCE) VALUES ('E1', 'ANNU', 2024, 1, 14, 2, 12)");
            Dictionary<string, object> param = new Dictionary<string, object> { { "EmpList", "E1" }, { "Cycles", "M" }, { "LoginPeriod", "202401" }, { "Leave", "ANNU" } };

            DataTable dt = new MultiCurrencyDAL().PaySlip_Get_Leave(dbconn, param);

            Assert.Equal("Annual Leave", dt.Rows[0]["LEAVE_DESC"]);
            // CUR_MTH equals TXTAKE, 2, because there is no previous month to subtract.
            Assert.Equal(2m, System.Convert.ToDecimal(dt.Rows[0]["CUR_MTH"]));
        }

        [Fact]
        public void PaySlipReadsTakeAnEmployeeNumberWithAnApostropheAndAPreQuotedCycleList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The apostrophe is doubled inside the seeding SQL, so the stored employee number
            // holds a single apostrophe.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, PAY_GROUP, MESSAGE1, FCURR_CODE) VALUES ('O''NEIL', 'Neil', 'LRX', 'PG', 'Hi', 'USD')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('O''NEIL', '202401')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, START_DATE, END_DATE, WEEKNUMBER) VALUES ('PG', '202401', '2024-01-01', '2024-01-31', '0')");
            // Cycle M holds BASIC and CPFEMP, while cycle E holds GROSS_WAGE and NETT_WAGE.
            // Reading only one cycle would therefore miss figures asserted below.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, TRANSTYPE, AMT_EE, AMT_ER, TRIAL_RUN, EXCHANGE_RATE, SCURR_CODE) VALUES "
                + "('O''NEIL', '202401', 'M', 'BASIC', 'WAGES', 3000, 0, 'F', 1, 'MYR'), ('O''NEIL', '202401', 'M', 'CPFEMP', 'WAGES', -600, 510, 'F', 1, 'MYR'), "
                + "('O''NEIL', '202401', 'E', 'GROSS_WAGE', 'WAGES', 3000, 0, 'F', 1, 'MYR'), ('O''NEIL', '202401', 'E', 'NETT_WAGE', 'WAGES', 2400, 0, 'F', 1, 'MYR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, TRANSACTIONID, RECEIVER_BANK_NAME) VALUES ('O''NEIL', '1', 'Maybank')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, TRXID, PERIOD, CYCLE, BANK_AC_NO, TRAN_AMT, BANK_AMT) VALUES ('O''NEIL', 1, '202401', 'E', '111', 2400, 2400)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_LVTX (EMPCODE, LEAVE_CODE, [YEAR], [MONTH], TXENTITLE, TXTAKE, TXBALANCE) VALUES ('O''NEIL', 'ANNU', 2024, 1, 14, 2, 12)");
            // EmpList holds the employee number with its apostrophe undoubled. Cycles names M and
            // E already joined by quote, comma, quote.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "EmpList", "O'NEIL" }, { "Cycles", "M','E" }, { "LoginPeriod", "202401" }, { "PayCycle", "M" }, { "CompanyCode", "LRX" }, { "Query", "" }, { "PayslipMsg", "0" }, { "Leave", "ANNU" }
            };
            MultiCurrencyDAL dal = new MultiCurrencyDAL();

            DataTable dt = dal.PaySlip_Get(dbconn, param);
            Assert.Equal("", dbconn.ErrMsg);
            // There is still one line, BASIC SALARY. The CPFEMP row is not listed as a payslip
            // line.
            Assert.Equal("BASIC SALARY", dt.Rows.Cast<DataRow>().Single()["PAYCODE"]);
            DataTable total = dal.PaySlip_Get_Total(dbconn, param);
            Assert.Equal("", dbconn.ErrMsg);
            // Gross comes from cycle E and CPF from cycle M in one total row, so both cycles in
            // the list were read.
            Assert.Equal(3000m, System.Convert.ToDecimal(total.Rows[0]["GrossSalary"]));
            Assert.Equal(-600m, System.Convert.ToDecimal(total.Rows[0]["EmployeeCPF"]));
            DataTable cur = dal.PaySlip_Get_Total_Cur(dbconn, param);
            Assert.Equal("", dbconn.ErrMsg);
            // GROSS_WAGE_SCURR is the SCURR_CODE of the GROSS_WAGE row.
            Assert.Equal("MYR", cur.Rows[0]["GROSS_WAGE_SCURR"]);
            // 2400 is the cycle-E bank transfer.
            Assert.Equal(2400m, System.Convert.ToDecimal(dal.PaySlip_Get_Bank(dbconn, param).Rows[0]["TRAN_AMT"]));
            Assert.Equal("", dbconn.ErrMsg);
            Assert.Equal("Hi", dal.PaySlip_Get_Message(dbconn, param).Rows[0]["MESSAGE1"]);
            Assert.Equal("", dbconn.ErrMsg);
            DataTable leave = dal.PaySlip_Get_Leave(dbconn, param);
            Assert.Equal("", dbconn.ErrMsg);
            // With a CPFEMP row present, the leave read adds Employee CPF and Employer CPF rows
            // between the wage rows and the leave row.
            Assert.Equal(new[] { "NETT PAY", "Gross Wage", "Employee CPF", "Employer CPF", "Annual Leave" }, leave.Rows.Cast<DataRow>().Select(r => (string)r["LEAVE_DESC"]));
        }

        [Fact]
        public void TPaySlipClearTakesAnEmployeeNumberWithAnApostropheAndAPreQuotedCycleList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('O''NEIL'), ('E2')");
            // Three saved payslips are seeded: the apostrophe employee in cycle M, E2 in cycle E,
            // and E3 in cycle M with no EMPLOYEE row.
            StandInDatabase.Execute(dbconn, "INSERT INTO TPAYSLIP (EMPCODE, PERIOD, CYCLE) VALUES ('O''NEIL', '202401', 'M'), ('E2', '202401', 'E'), ('E3', '202401', 'M')");
            MultiCurrencyDAL dal = new MultiCurrencyDAL();

            // Method 2 works from EmpList and removes the apostrophe employee's row.
            dal.PaySlip_TPaySlip_Clear(dbconn, new Dictionary<string, object> { { "ClearMethod", "2" }, { "LoginPeriod", "202401" }, { "PayCycle", "M" }, { "EmpList", "O'NEIL" } });
            Assert.Equal("", dbconn.ErrMsg);
            // Method 1 takes its employees from XQUERY, and its PayCycle is a list of M and E, so
            // E2's cycle-E row is removed.
            dal.PaySlip_TPaySlip_Clear(dbconn, new Dictionary<string, object> { { "ClearMethod", "1" }, { "LoginPeriod", "202401" }, { "PayCycle", "M','E" }, { "XQUERY", " AND EMPLOYEE.EMP_NO = 'E2'" } });
            Assert.Equal("", dbconn.ErrMsg);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT EMPCODE FROM TPAYSLIP", false, ref dt);
            // E3 is in neither the EmpList nor the XQUERY condition, so its row stays.
            Assert.Equal("E3", dt.Rows.Cast<DataRow>().Single()["EMPCODE"]);
        }

        [Fact]
        public void PivotMultiCurrencyReportTakesAPreQuotedCycleListAndTheCallersQuery()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E2 belongs to company OTH, which the Query condition leaves out.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, FCURR_CODE) VALUES ('E1', 'Ali', 'LRX', 'USD'), ('E2', 'Abu', 'OTH', 'USD')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('E1', '202401'), ('E2', '202401')");
            // E1 has BASIC in cycle M, CPFEMP in cycle E and NETT_WAGE in cycle X. E2 has BASIC in
            // cycle M.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, TRANSTYPE, AMT_EE, AMT_ER) VALUES "
                + "('E1', '202401', 'M', 'BASIC', 'WAGES', 3000, 0), ('E1', '202401', 'E', 'CPFEMP', 'WAGES', -600, 510), ('E1', '202401', 'X', 'NETT_WAGE', 'WAGES', 2400, 0), ('E2', '202401', 'M', 'BASIC', 'WAGES', 100, 0)");
            // CYCLE lists M and E, and EXCODE is X, the cycle of the NETT_WAGE row. Query is a
            // condition on EMPLOYEE.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "CYCLE", "M','E" }, { "PERIODFROM", "202401" }, { "PERIODTO", "202401" }, { "EXCODE", "X" }, { "Query", " AND EMPLOYEE.COMPANYCODE = 'LRX'" }
            };

            DataTable dt = new MultiCurrencyDAL().PivotMultiCurrencyReport_Get(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            // The CPFEMP row splits into an EE row and an ER row. E2's BASIC is gone, and no
            // NETT_WAGE row appears.
            Assert.Equal(new[] { "1-BASIC", "4-CPFEMPEE", "4-CPFEMPER" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["PAYCODE"]));
        }
    }
}
