/*
 * Tests LhdnDAL's CP21 departure records and CP21C income records through insert, update, read and
 * delete, and its CP22 and CP22A reports built from employee, code, family, pay item, salary and
 * payroll history rows. Every bound value goes into a dictionary keyed with dbconn.ParamSyntax,
 * while Query and WQuery use bare keys and are passed empty. Each test also expects dbconn.ErrMsg
 * to be empty after its calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class LhdnDALTests
    {
        /// <summary>
        /// Sets all eleven income amounts to 0 so that only SALARY varies between employees; EMP_NO
        /// and YEAR 2024 are what the update, read and delete calls find the record by.
        /// </summary>
        private static Dictionary<string, object> Cp21(DbConnect dbconn, string emp, decimal salary)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            foreach (string name in new[] { "LEAVE_PAY", "COMMISSION", "GRATUITY", "COMPENSATION", "ALLOWANCE", "PENSION", "BENEFIT_IN_KIND", "ACCOMMODATION", "ALLOWANCES_IN_KIND", "OTHER_PAYMENTS", "WITHHELD_SALARY" })
                param[dbconn.ParamSyntax + name] = 0m;
            param[dbconn.ParamSyntax + "EMP_NO"] = emp;
            param[dbconn.ParamSyntax + "YEAR"] = 2024;
            param[dbconn.ParamSyntax + "SALARY"] = salary;
            param[dbconn.ParamSyntax + "DEPARTURE_REASON"] = "Transfer";
            param[dbconn.ParamSyntax + "RETURN_DATE"] = new DateTime(2025, 1, 1);
            param[dbconn.ParamSyntax + "ALLOWANCE_DESC"] = "Housing";
            param[dbconn.ParamSyntax + "CREATED_DATE"] = new DateTime(2024, 6, 1);
            param[dbconn.ParamSyntax + "CREATED_USER"] = "ADMIN";
            param[dbconn.ParamSyntax + "MODIFIED_DATE"] = new DateTime(2024, 6, 2);
            param[dbconn.ParamSyntax + "MODIFIED_USER"] = "HR";
            return param;
        }

        /// <summary>
        /// The test inserts with ID 0 while Update_EMPCP21C targets ID 1; the row read back has ID
        /// 1 and the updated total of 950.
        /// </summary>
        private static Dictionary<string, object> Cp21c(DbConnect dbconn, int id, decimal total)
        {
            return new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "ID", id }, { dbconn.ParamSyntax + "EMP_NO", "E1" }, { dbconn.ParamSyntax + "YEAR", 2024 },
                { dbconn.ParamSyntax + "INCOME_TYPE", "BONUS" }, { dbconn.ParamSyntax + "INCOME_YEAR", 2023 }, { dbconn.ParamSyntax + "INCOME_TOTAL", total },
                { dbconn.ParamSyntax + "CONTRIBUTION", 11m }, { dbconn.ParamSyntax + "CREATED_DATE", new DateTime(2024, 6, 1) }, { dbconn.ParamSyntax + "CREATED_USER", "ADMIN" },
                { dbconn.ParamSyntax + "MODIFIED_DATE", new DateTime(2024, 6, 2) }, { dbconn.ParamSyntax + "MODIFIED_USER", "HR" }
            };
        }

        [Fact]
        public void Cp21DeparturesAndTheirIncomesAreSavedUpdatedReadAndDeleted()
        {
            DbConnect dbconn = StandInDatabase.Open();
            LhdnDAL dal = new LhdnDAL();
            dal.Insert_EMPCP21(dbconn, Cp21(dbconn, "E1", 4000m));
            dal.Insert_EMPCP21(dbconn, Cp21(dbconn, "E2", 3000m));
            // Same employee and year, with salary 4500 and a new departure reason; every other
            // field stays as it was inserted.
            Dictionary<string, object> changed = Cp21(dbconn, "E1", 4500m);
            changed[dbconn.ParamSyntax + "DEPARTURE_REASON"] = "Posting";
            dal.Update_EMPCP21(dbconn, changed);
            dal.Insert_EMPCP21C(dbconn, Cp21c(dbconn, 0, 900m));
            dal.Update_EMPCP21C(dbconn, Cp21c(dbconn, 1, 950m));
            Assert.Equal(string.Empty, dbconn.ErrMsg);

            // Read back with the changed parameters: SALARY and DEPARTURE_REASON show the update,
            // ALLOWANCE_DESC is unchanged and MODIFIED_USER is HR.
            DataRow cp21 = dal.Get_EMPCP21(dbconn, changed).Rows[0];
            Assert.Equal(4500m, Convert.ToDecimal(cp21["SALARY"]));
            Assert.Equal("Posting", cp21["DEPARTURE_REASON"]);
            Assert.Equal("Housing", cp21["ALLOWANCE_DESC"]);
            Assert.Equal("HR", cp21["MODIFIED_USER"]);
            // Income rows are read with the CP21 dictionary, which carries E1 and 2024 just as the
            // CP21C one does.
            DataRow income = dal.Get_EMPCP21C(dbconn, changed).Rows[0];
            Assert.Equal(1, Convert.ToInt32(income["ID"]));
            Assert.Equal("BONUS", income["INCOME_TYPE"]);
            Assert.Equal(950m, Convert.ToDecimal(income["INCOME_TOTAL"]));
            Assert.Equal(11m, Convert.ToDecimal(income["CONTRIBUTION"]));

            // Both deletes key on E1 and 2024; E2's departure, looked up with salary 0, survives,
            // so the lookup does not depend on SALARY.
            dal.Delete_EMPCP21(dbconn, changed);
            dal.Delete_EMPCP21C(dbconn, changed);
            Assert.Empty(dal.Get_EMPCP21(dbconn, changed).Rows);
            Assert.Empty(dal.Get_EMPCP21C(dbconn, changed).Rows);
            Assert.Single(dal.Get_EMPCP21(dbconn, Cp21(dbconn, "E2", 0m)).Rows);
        }

        [Fact]
        public void Cp22ListsTheCompanysNewHiresOfTheRangeWithFamilyAndLatestSalary()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E1 is hired in 2024 and E2 in 2023, so only E1 falls in the HiredDateStart to
            // HiredDateEnd range; names and descriptions carry trailing spaces to show that they
            // are trimmed.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, COMPANY_CODE, HIRED_DATE, MARITAL_STATUS, NEW_IC, PASSPORT_NO, OCCUPATION_CODE) VALUES ('E1', 'Ann ', 'LRX', 'LRX', '2024-03-05', 'M', '', 'P123', 'CLK')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, COMPANY_CODE, HIRED_DATE, MARITAL_STATUS) VALUES ('E2', 'Bob', 'LRX', 'LRX', '2023-03-05', 'S')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('CLK', 'OCU', 'Clerk ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Family (EMP_CODE, NAME, IC_PASSPORT_NUM) VALUES ('E1', 'Tom ', '800101')");
            // E1 has two salary changes, and the later one, 3500 from 1 April, is the one expected
            // in NEW_SALARY.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO, DEPENDENT_CHILD) VALUES ('E1', 2)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO, PAY_EFFECTIVE_DATE, NEW_SALARY) VALUES ('E1', '2024-03-05', 3000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO, PAY_EFFECTIVE_DATE, NEW_SALARY) VALUES ('E1', '2024-04-01', 3500)");
            foreach (string emp in new[] { "E1", "E2" })
                StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('" + emp + "', '202404', 'NETT', 100)");
            // IsHideWage N is expected to leave HideWage empty.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "Query", "" }, { "WQuery", "" }, { dbconn.ParamSyntax + "IsHideWage", "N" }, { dbconn.ParamSyntax + "CompanyCode", "LRX" },
                { dbconn.ParamSyntax + "StartDate", new DateTime(2024, 1, 1) }, { dbconn.ParamSyntax + "EndDate", new DateTime(2024, 12, 31) }, { dbconn.ParamSyntax + "Year", 2024 },
                { dbconn.ParamSyntax + "HiredDateStart", new DateTime(2024, 1, 1) }, { dbconn.ParamSyntax + "HiredDateEnd", new DateTime(2024, 12, 31) }, { dbconn.ParamSyntax + "Period", "202404" }
            };
            LhdnDAL dal = new LhdnDAL();

            // Gives one row, for E1: the occupation is resolved through CODE category OCU, M is
            // shown as Kahwin, the passport P123 becomes NoRujikan because NEW_IC is empty, and
            // the family member and dependent child count are included.
            DataTable cp22 = dal.GetCP22(dbconn, param);
            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Single(cp22.Rows);
            DataRow row = cp22.Rows[0];
            Assert.Equal("Ann", row["EMP_NAME"]);
            Assert.Equal("Clerk", row["OCCUPATION"]);
            Assert.Equal("Kahwin", row["MARITAL_STATUS"]);
            Assert.Equal("P123", row["NoRujikan"]);
            Assert.Equal("Tom", row["FamilyName"]);
            Assert.Equal(2, Convert.ToInt32(row["DEPENDENT_CHILD"]));
            Assert.Equal("", row["HideWage"]);

            // Values come back as formatted text: HIRED_DATE as day/month/year and NEW_SALARY with
            // a thousands separator and two decimals.
            DataTable hires = dal.GetEmpForCP22(dbconn, param);
            Assert.Single(hires.Rows);
            Assert.Equal("05/03/2024", hires.Rows[0]["HIRED_DATE"]);
            Assert.Equal("3,500.00", hires.Rows[0]["NEW_SALARY"]);
        }

        [Fact]
        public void Cp22aTakesTheChildrenOfADepartureOnceHoweverManyPayRows()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E1 left on 15 June 2024, inside the TerminationDate range, and has three pay rows in
            // 202406.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, HIRED_DATE, TERMINATION_DATE) VALUES ('E1', 'Ann', 'LRX', '2020-01-01', '2024-06-15')");
            // AGE_UNDER_1 is 4 and every other child count is 0.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO, AGE_UNDER_1, AGE_UNDER_2, AGE_OVER_1, AGE_OVER_2, AGE_STD_1, AGE_STD_2, DISABLE_1, DISABLE_2, DISABLE_STD_1, DISABLE_STD_2) VALUES ('E1', 4, 0, 0, 0, 0, 0, 0, 0, 0, 0)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202406', 'BASIC', 3000), ('E1', '202406', 'PCB', 100), ('E1', '202406', 'EPF_EMP', -330)");
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "WQuery", "" }, { dbconn.ParamSyntax + "IsHideWage", "N" }, { dbconn.ParamSyntax + "CompanyCode", "LRX" }, { dbconn.ParamSyntax + "Year", 2024 },
                { dbconn.ParamSyntax + "StartDate", new DateTime(2024, 1, 1) }, { dbconn.ParamSyntax + "EndDate", new DateTime(2024, 12, 31) }, { dbconn.ParamSyntax + "CheckHiredDate", new DateTime(2024, 1, 1) },
                { dbconn.ParamSyntax + "TerminationDateStart", new DateTime(2024, 6, 1) }, { dbconn.ParamSyntax + "TerminationDateEnd", new DateTime(2024, 6, 30) },
                { dbconn.ParamSyntax + "Period", "202406" }, { dbconn.ParamSyntax + "PrePeriod", "202312" }
            };

            // Despite three pay rows the children are counted once: the 4 appears as "4" in
            // SumOfChildren_2 rather than 12, and SumOfChildren_1 is "0"; both sums come back as
            // strings.
            DataTable cp22a = new LhdnDAL().GetCP22A(dbconn, param);

            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Single(cp22a.Rows);
            Assert.Equal("0", cp22a.Rows[0]["SumOfChildren_1"]);
            Assert.Equal("4", cp22a.Rows[0]["SumOfChildren_2"]);
        }
    }
}
