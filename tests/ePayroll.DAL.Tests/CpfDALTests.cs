/*
 * Checks CpfDAL. InitializeCPFNEW2 copies the previous year's CPFNEW2 rates into the year given by
 * IniYear and returns how many rows it copied. UpdateCPFNEW2 then changes the copy by ID, while
 * the source year keeps its values.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CpfDALTests
    {
        [Fact]
        public void InitializeCopiesLastYearsRatesThenUpdateChangesTheNewYearsRow()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // This single row for the prior year becomes ID 1, and its copy becomes ID 2.
            StandInDatabase.Execute(dbconn, "INSERT INTO CPFNEW2 ([YEAR], CPF_CAT, AGE_CODE, SALARY_TO1, S1_EE, S1_ER, S5_MAXWAGE_EE) VALUES (2023, 'SC', 'A1', 50, '0', '0', 6000)");
            CpfDAL dal = new CpfDAL();

            Assert.Equal(1, dal.InitializeCPFNEW2(new Period { IniYear = "2024" }, dbconn));
            DataTable year = dal.LoadCPFNewByYear2(new Period { Year = "2024" }, dbconn);
            Assert.Single(year.Rows);
            // The rate fields are passed as strings and later read back as decimals.
            Cpf cpf = new Cpf { ID = year.Rows[0]["ID"].ToString(), SALARY_TO1 = "500", S1_EE = "20", S1_ER = "17", S5_MAXWAGE_EE = "6800" };
            dal.UpdateCPFNEW2(cpf, dbconn);

            DataRow r = dal.LoadCPFNewByID2(cpf, dbconn).Rows[0];
            // The copy takes the next identity, 2, and keeps the category and age code. Only the
            // updated amounts change.
            Assert.Equal(2, Convert.ToInt32(r["ID"]));
            Assert.Equal(2024, Convert.ToInt32(r["YEAR"]));
            Assert.Equal("SC", r["CPF_CAT"]);
            Assert.Equal("A1", r["AGE_CODE"]);
            Assert.Equal(500m, Convert.ToDecimal(r["SALARY_TO1"]));
            Assert.Equal(20m, Convert.ToDecimal(r["S1_EE"]));
            Assert.Equal(17m, Convert.ToDecimal(r["S1_ER"]));
            Assert.Equal(6800m, Convert.ToDecimal(r["S5_MAXWAGE_EE"]));
            // The source year still holds 50, so Update changed only the copied row.
            Assert.Equal(50m, Convert.ToDecimal(dal.LoadCPFNewByYear2(new Period { Year = "2023" }, dbconn).Rows[0]["SALARY_TO1"]));
        }
    }
}
