/*
 * Checks EmpPayItemMyDAL. InsertEmpPayItemEmpNoMAL creates one row per employee number, and
 * SaveEmpPayItemMy writes the saved columns from a dictionary. SaveEmpChild records child counts
 * per employee and period and copies TotalEligible into that employee's DEPENDENT_CHILD. A second
 * child row for the same employee and period is refused, and the message lands in ErrMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmpPayItemMyDALTests
    {
        /// <summary>
        /// These are the keys the test passes to SaveEmpPayItemMy. Each is first added with DBNull,
        /// so every key is present before a few are given values.
        /// </summary>
        private const string SavedColumns = "PCB_TYPE NREP_ENDPERIOD REF_ENDRERIOD DISABLE_INDVIDUAL DISABLE_SPOUSE ER_INCO_NO TAX_STATUS INCOME_TAX_AC_NO INCOME_TAX_BRCH"
            + " AGE_UNDER_1 AGE_UNDER_2 AGE_OVER_1 AGE_OVER_2 AGE_STD_1 AGE_STD_2 DISABLE_1 DISABLE_2 DISABLE_STD_1 DISABLE_STD_2 DEPENDENT_CHILD EPF_CLASS EPF_AC_NO"
            + " ER_EPF_ACC EPFCHECK EPF_INITIAL EPF_NK_NO EPF_VOLNTRY_DESC EPF_VOLNTRY_ER_PREC EPF_VOLNTRY_EE_PREC UNION_JOIN UNION_LEFT UNION_WORKER SOCSO_CLASS"
            + " IS_CHG_SOCSO SOCSO_AC_NO SOCSO_SSN ER_SOCSO_AC_NO SOCSO_RACE_CODE IS_SOCSO_FIRST IS_EA_OLD IS_BNK_OLD IS_SOCSO_OLD IS_ASB_OLD IS_EPF_OLD IS_CP22A_OLD"
            + " ASB_AC_NO TABUNG_HAJI_AC_NO ZAKAT_AC_NO PTPTN_AC_NO FOMEMA_AC_NO IMMIGRATION_FILE_NO IMMIGRATION_NATIONAL_CODE IMMIGRATION_ARRIVAL_DATE EMP_NO";

        [Fact]
        public void SavedPayItemsAndChildrenLandOnTheEmployeesRow()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmpPayItemMyDAL dal = new EmpPayItemMyDAL();
            dal.InsertEmpPayItemEmpNoMAL(dbconn, new Dictionary<string, object> { { "EMP_NO", "E1" } });
            dal.InsertEmpPayItemEmpNoMAL(dbconn, new Dictionary<string, object> { { "EMP_NO", "E2" } });
            Dictionary<string, object> param = new Dictionary<string, object>();
            foreach (string column in SavedColumns.Split(' ')) param.Add(column, DBNull.Value);
            param["EMP_NO"] = "E1";
            // PCB_TYPE keeps its trailing space. With this value, IS_FOREIGN_TAX reads back "T"
            // even though no key sets it.
            param["PCB_TYPE"] = "NRES ";
            // The number with a thousands separator is stored as 1250.50.
            param["EPF_VOLNTRY_ER_PREC"] = "1,250.50";
            // An empty date string is stored as null.
            param["IMMIGRATION_ARRIVAL_DATE"] = "";
            param["EPF_AC_NO"] = "EPF-1";
            dal.SaveEmpPayItemMy(dbconn, param);
            // The TotalEligible of 1.5 is what later shows in E1's DEPENDENT_CHILD.
            Dictionary<string, object> child = new Dictionary<string, object> { { "EMP_NO", "E1" }, { "YEAR", 2024 }, { "PERIOD", "202401" }, { "TotalEligible", 1.5m } };
            foreach (string column in "ChildA100 ChildA50 ChildB100 ChildB50 ChildC100 ChildC50 ChildD100 ChildD50 ChildE100 ChildE50".Split(' ')) child.Add(column, 0);
            child["ChildA100"] = 1;
            child["ChildA50"] = 1;
            // Saving the child row sets DEPENDENT_CHILD on E1's pay item row and leaves E2's row
            // null.
            dal.SaveEmpChild(dbconn, child);

            DataTable dt = new DataTable();
            // Rows are ordered by EMP_NO, so row 0 is E1 and row 1 is E2.
            dbconn.FillTable("SELECT * FROM EMP_PAYITEM_MY ORDER BY EMP_NO", false, ref dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("NRES ", row["PCB_TYPE"]);
            Assert.Equal("T", row["IS_FOREIGN_TAX"]);
            Assert.Equal(1250.50m, Convert.ToDecimal(row["EPF_VOLNTRY_ER_PREC"]));
            Assert.Equal(DBNull.Value, row["IMMIGRATION_ARRIVAL_DATE"]);
            Assert.Equal("EPF-1", row["EPF_AC_NO"]);
            Assert.Equal(1.5m, Convert.ToDecimal(row["DEPENDENT_CHILD"]));
            Assert.Equal(DBNull.Value, dt.Rows[1]["DEPENDENT_CHILD"]);
            DataTable children = dal.GetEmpChildByEmpNo(dbconn, new Dictionary<string, object> { { "EMP_NO", "E1" } });
            Assert.Single(children.Rows);
            Assert.Equal("202401", children.Rows[0]["PERIOD"]);
            Assert.Equal(1, Convert.ToInt32(children.Rows[0]["ChildA50"]));
        }

        [Fact]
        public void ASecondChildRowForTheSamePeriodIsRefused()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmpPayItemMyDAL dal = new EmpPayItemMyDAL();
            Dictionary<string, object> child = new Dictionary<string, object> { { "EMP_NO", "E1" }, { "YEAR", 2024 }, { "PERIOD", "202401" }, { "TotalEligible", 1m } };
            foreach (string column in "ChildA100 ChildA50 ChildB100 ChildB50 ChildC100 ChildC50 ChildD100 ChildD50 ChildE100 ChildE50".Split(' ')) child.Add(column, 0);
            dal.SaveEmpChild(dbconn, child);
            dal.SaveEmpChild(dbconn, child);

            // The repeated save for the same employee and period is rejected with this message and
            // does not throw.
            Assert.Contains("Duplicate record is not allowed.", dbconn.ErrMsg);
            // Only the first save was stored.
            Assert.Single(dal.GetEmpChildByEmpNoPeriod(dbconn, child).Rows);
        }
    }
}
