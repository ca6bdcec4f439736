/*
 * Checks the header totals that CP39FormDAL.GetCP39DisketteHeader returns for February 2024,
 * restricted to a comma-separated company list. Four P_HTRX rows are seeded for three employees:
 * one row each for LRX and OTH, and two for ACM.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CP39FormDALTests
    {
        [Fact]
        public void DisketteHeaderCountsAndSumsThePCBAndCP38OfTheCompaniesInTheList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE) VALUES ('E1', 'LRX'), ('E2', 'ACM'), ('E3', 'OTH')");
            // Employee amounts are stored as negatives, and the header is expected to report them
            // as positive sums.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PAYCODE, PERIOD, AMT_EE, TRIAL_RUN) VALUES "
                + "('E1', 'PCB', '202402', -100, 'F'), ('E2', 'CP39', '202402', -50, 'F'), ('E2', 'CP38', '202402', -20, 'F'), ('E3', 'PCB', '202402', -400, 'F')");
            // CompanyCode has no space after the comma, Query is empty, and the dates span the
            // whole month.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "Period", "202402" }, { "CompanyCode", "LRX,ACM" }, { "Year", 2024 },
                { "StartDate", new DateTime(2024, 2, 1) }, { "EndDate", new DateTime(2024, 2, 29) }, { "Query", "" }
            };

            DataTable dt = new CP39FormDAL().GetCP39DisketteHeader(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            // LRX's PCB of 100 and ACM's CP39 of 50 count as two PCB entries totalling 150, and
            // ACM's CP38 gives one entry of 20; OTH's 400 is left out because OTH is not listed.
            Assert.Equal(2, Convert.ToInt32(dt.Rows[0]["PCBCount"]));
            Assert.Equal(150m, Convert.ToDecimal(dt.Rows[0]["PCBAmount"]));
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["CP38Count"]));
            Assert.Equal(20m, Convert.ToDecimal(dt.Rows[0]["CP38Amount"]));
        }
    }
}
