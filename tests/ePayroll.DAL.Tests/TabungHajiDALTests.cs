/*
 * Checks TabungHajiDAL.Get, which lists a company's THAJI deductions for a period from EMPLOYEE
 * and P_HTRX. The Param helper builds the argument dictionary. The first test covers company
 * filtering, leaving out trial-run rows, trimming, blank replacement of missing values and the H
 * marker for employees matched by WQuery; the second reads an amount stored in encrypted form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TabungHajiDALTests
    {
        /// <summary>
        /// Value keys carry the connection's ParamSyntax prefix, while WQuery and Query go in
        /// without it.
        /// </summary>
        private static Dictionary<string, object> Param(DbConnect dbconn, string isHideWage, string wQuery)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "IsHideWage", isHideWage);
            param.Add(dbconn.ParamSyntax + "CompanyCode", "LRX");
            param.Add(dbconn.ParamSyntax + "StartDate", new DateTime(2024, 6, 1));
            param.Add(dbconn.ParamSyntax + "EndDate", new DateTime(2024, 6, 30));
            param.Add(dbconn.ParamSyntax + "Year", 2024);
            param.Add(dbconn.ParamSyntax + "Period", "202406");
            param.Add(dbconn.ParamSyntax + "PayCode", "THAJI");
            param.Add("WQuery", wQuery);
            param.Add("Query", "");
            return param;
        }

        [Fact]
        public void GetListsTheCompanysTabungHajiDeductionsAndHidesTheWagesOfTheQuery()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E1', 'ALI ', '800101-14-5555', 'LRX', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E2', 'SITI', 'LRX', 'IT')");
            // E3 is in another company, so its deduction is left out.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E3', 'ABU', 'OTHER')");
            foreach (string emp in new string[] { "E1", "E2", "E3" })
                StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('" + emp + "', '202406', 'THAJI', -50)");
            // Marked as a trial run, this -70 row is not added to E1's amount, which stays at 50.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE, TRIAL_RUN) VALUES ('E1', '202406', 'THAJI', -70, 'T')");
            // IsHideWage Q together with the IT department condition marks E2, the only IT
            // employee.
            DataTable dt = new TabungHajiDAL().Get(dbconn, Param(dbconn, "Q", " AND DEPARTMENT_CODE = 'IT'"));

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Equal(2, dt.Rows.Count);
            // Rows are numbered from 1, with E1 first.
            Assert.Equal(1L, Convert.ToInt64(dt.Rows[0]["RowNo"]));
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            // The trailing space of the stored name is trimmed.
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("800101-14-5555", dt.Rows[0]["NEW_IC"]);
            Assert.Equal(50m, Convert.ToDecimal(dt.Rows[0]["Amount"]));
            Assert.Equal("", dt.Rows[0]["HideWage"]);
            // E2 has no NEW_IC and gets an empty string instead of DBNull.
            Assert.Equal("", dt.Rows[1]["NEW_IC"]);
            // E2 matches WQuery, so its HideWage is H, while E1 gets an empty string.
            Assert.Equal("H", dt.Rows[1]["HideWage"]);
        }

        [Fact]
        public void GetReadsTheDeductionOfAnEncryptedDatabase()
        {
            DbConnect dbconn = StandInDatabase.Open();
            dbconn.IsEncrypt = "T";
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E1', 'ALI', 'LRX')");
            // The amount is inserted as the expression Query.Encrypt returns, so Get must decrypt
            // it before turning -50.25 into 50.25.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202406', 'THAJI', " + Query.Encrypt("-50.25", "T") + ")");
            DataTable dt = new TabungHajiDAL().Get(dbconn, Param(dbconn, "N", ""));

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Equal(50.25m, Convert.ToDecimal(dt.Rows[0]["Amount"]));
        }
    }
}
