/*
 * Inserts two mid-month payroll rows, for departments D1 and D2 under benefit B1, updates the
 * first by ID, and reads both back through MidMonthPayrollDAL's queries, which add code
 * descriptions from CODE.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class MidMonthPayrollDALTests
    {
        /// <summary>
        /// Every field is set as a string, amounts included; MID_MONTH_AMT still reads back as a
        /// decimal, e.g. 75.
        /// </summary>
        private static MidMonthPayroll NewRow(string dept, string isChecked)
        {
            MidMonthPayroll obj = new MidMonthPayroll();
            obj.DEPARTMENT_CODE = dept;
            obj.BENEFIT = "B1";
            obj.BS_MIN = "100";
            obj.BS_MAX = "900";
            obj.MID_MONTH_AMT = "50";
            obj.CHECKED = isChecked;
            obj.PERIOD = "202401";
            obj.CYCLE = "1";
            obj.USERID = "U";
            return obj;
        }

        [Fact]
        public void InsertUpdateAndReadMidMonthRowsWithTheirCodeDescriptions()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Only D1 has a department description, and the benefit description carries a trailing
            // space.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC]) VALUES ('DEP', 'D1', 'Sales'), ('BEN', 'B1', 'Bonus ')");
            MidMonthPayrollDAL dal = new MidMonthPayrollDAL();
            dal.Insert(NewRow("D1", "0"), dbconn);
            dal.Insert(NewRow("D2", "1"), dbconn);
            // The first insert is taken to have ID 1; the update marks it checked and raises its
            // amount from 50 to 75.
            MidMonthPayroll first = NewRow("D1", "1");
            first.ID = "1";
            first.MID_MONTH_AMT = "75";
            dal.UpdateByID(first, dbconn);

            DataTable all = dal.GetAll(first, dbconn);

            Assert.Equal(2, all.Rows.Count);
            // CODE and BENEFIT come back wrapped in square brackets and the descriptions come back
            // trimmed; D2, which has no CODE row, still appears with a null DESC_CODE.
            Assert.Equal("[D1]", all.Rows[0]["CODE"]);
            Assert.Equal("[B1]", all.Rows[0]["BENEFIT"]);
            Assert.Equal("Sales", all.Rows[0]["DESC_CODE"]);
            Assert.Equal("Bonus", all.Rows[0]["DESC_BEN"]);
            Assert.Equal(DBNull.Value, all.Rows[1]["DESC_CODE"]);
            Assert.Equal(75m, all.Rows[0]["MID_MONTH_AMT"]);
            // Both rows count as checked once the update has turned D1's 0 into 1.
            Assert.Equal(2, dal.GetAllByChecked(dbconn).Rows.Count);
            Assert.Equal(1, dal.CheckData(first, dbconn));
            Assert.Equal("202401", dal.GetByID(first, dbconn).Rows[0]["PERIOD"]);
            Assert.Equal(0, dal.DeleteByID(first, dbconn));
            Assert.Empty(dal.GetByID(first, dbconn).Rows);
        }
    }
}
