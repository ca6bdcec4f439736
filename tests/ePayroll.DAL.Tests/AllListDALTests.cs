/*
 * Tests the row lifecycle of AllListDAL. Insert writes a row built from a Monetary's user,
 * employee name, department, first cost centre and amounts; Update rewrites the amounts for the
 * same employee; Load returns the stored rows. The second test runs Update under the de-DE
 * culture, where the decimal separator is a comma, and expects the same decimal values back. The
 * stored amounts therefore must not depend on the thread's culture.
 */
using System.Data;
using System.Globalization;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class AllListDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadGivesTheEmployeesAmounts()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E01')");
            AllListDAL dal = new AllListDAL();
            Monetary monetary = new Monetary();
            monetary.User.UserID = "ADMIN";
            monetary.Bank.Employee.No = "E01";
            monetary.Bank.Employee.EmpName = "ALI";
            monetary.Bank.Employee.Department.CODE = "HR";
            // EmployeeCostCentre is a list, so an element has to be added before the first cost
            // centre's CODE can be set. That first element's code is what is expected back in
            // CST_CODE.
            monetary.Bank.Employee.EmployeeCostCentre.Add(new EmployeeCostCentre());
            monetary.Bank.Employee.EmployeeCostCentre[0].CostCentre.CODE = "CC1";
            monetary.Bank.Amount = 1000.5;
            monetary.TotalAmount = 1000.5;
            dal.Insert(monetary, dbconn);
            monetary.Bank.Amount = 0;
            monetary.CashAmount = 200;
            monetary.TotalAmount = 1200.5;

            dal.Update(monetary, dbconn);
            DataTable dt = dal.Load(dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("ADMIN", dt.Rows[0]["USERID"]);
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("HR", dt.Rows[0]["DEPT_CODE"]);
            Assert.Equal("CC1", dt.Rows[0]["CST_CODE"]);
            // The amount columns come back as boxed decimals, and a boxed decimal only equals
            // another decimal, hence the m suffix on the expected values even though the amounts
            // were set as doubles.
            Assert.Equal(1000.5m, dt.Rows[0]["BANKAMT"]);
            Assert.Equal(200m, dt.Rows[0]["CASHAMT"]);
            Assert.Equal(1200.5m, dt.Rows[0]["TOTALAMT"]);
        }

        [Fact]
        public void UpdateStoresTheAmountsUnderACommaDecimalCulture()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E01')");
            AllListDAL dal = new AllListDAL();
            Monetary monetary = new Monetary();
            monetary.Bank.Employee.No = "E01";
            monetary.Bank.Employee.EmployeeCostCentre.Add(new EmployeeCostCentre());
            dal.Insert(monetary, dbconn);
            monetary.Bank.Amount = 1000.5;
            monetary.TotalAmount = 1200.25;
            // The current culture is saved and restored in finally, so a failing Update cannot
            // leave de-DE set on the thread for later tests.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes 1000.5 as "1000,5". If the amounts were turned into text with this
            // culture, Load would not give back 1000.5 and 1200.25.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                dal.Update(monetary, dbconn);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // Load runs after the culture is restored, so only Update is exercised under de-DE.
            DataTable dt = dal.Load(dbconn);

            Assert.Equal(1000.5m, dt.Rows[0]["BANKAMT"]);
            Assert.Equal(1200.25m, dt.Rows[0]["TOTALAMT"]);
        }
    }
}
