/*
 * Checks that CfundDAL picks its table by the period year: for 2024 it updates and reads
 * CFUND_NEW, and for 2014 it reads CFUND. Both tables start with an ID 1 row, ending at 1000 in
 * CFUND and at 2000 in CFUND_NEW, which tells the two apart.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CfundDALTests
    {
        [Fact]
        public void UpdateAndLoadUseTheNewTableFrom2015()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CFUND (ID, FROM_SALARY, TO_SALARY, RATE) VALUES (1, 0, 1000, 0.5)");
            StandInDatabase.Execute(dbconn, "INSERT INTO CFUND_NEW (ID, FROM_SALARY, TO_SALARY, RATE) VALUES (1, 0, 2000, 1)");
            CfundDAL dal = new CfundDAL();
            Cfund fund = new Cfund { ID = "1", FROM_SALARY = "100", TO_SALARY = "2500", RATE = "1.5" };
            fund.Period.Year = "2024";

            // With year 2024 the update lands on CFUND_NEW, replacing 0 to 2000 at rate 1 with 100
            // to 2500 at rate 1.5.
            dal.Update(fund, dbconn);

            DataRow r = dal.LoadByID(1, "2024", dbconn).Rows[0];
            Assert.Equal(100m, Convert.ToDecimal(r["FROM_SALARY"]));
            Assert.Equal(2500m, Convert.ToDecimal(r["TO_SALARY"]));
            Assert.Equal(1.5m, Convert.ToDecimal(r["RATE"]));
            fund.Period.Year = "2014";
            // Year 2014 reads the untouched CFUND row, which still ends at 1000.
            Assert.Equal(1000m, Convert.ToDecimal(dal.LoadAllFund(fund, dbconn).Rows[0]["TO_SALARY"]));
        }
    }
}
