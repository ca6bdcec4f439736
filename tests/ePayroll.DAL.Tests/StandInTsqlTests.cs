/*
 * Calls EmployeeDAL, SQLDAL and ImportModuleDAL methods on a database from StandInDatabase.Open
 * and reads the outcome back with the Rows helper. The tests cover a dynamic update of EMP_CODE, a
 * filter by pay type and tenure, the employee number generator, a copy of rows beside an identity
 * column, and salary amounts written and read under encryption. Each test seeds its own rows
 * first, so the expected values follow from that seed alone.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    /// <summary>DAL calls whose T-SQL needs the stand-in's loops, cursors, EXEC, PIVOT, APPLY, OUTPUT, catalogue and keys.</summary>
    public class StandInTsqlTests
    {
        /// <summary>
        /// Fills a fresh table inside the connection's current transaction; a failed fill stops the
        /// test with the connection's ErrMsg as the message.
        /// </summary>
        private static DataTable Rows(DbConnect dbconn, string sql)
        {
            DataTable dt = new DataTable();
            Assert.True(dbconn.FillTable(sql, dbconn.dbTrans, dt, null), dbconn.ErrMsg);
            return dt;
        }

        [Fact]
        public void UpdateEmpCodeWithEmpNoRunsItsSpExecutesqlWhenTheColumnExists()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO) VALUES ('E01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO) VALUES ('E02')");

            // Only E01's row should get EMP_CODE set; E02 keeps NULL.
            new EmployeeDAL().UpdateEmpCodeWithEmpNo("E01", dbconn);

            DataTable dt = Rows(dbconn, "SELECT EMP_NO, EMP_CODE FROM EMP_PROS ORDER BY EMP_NO");
            Assert.Equal("E01", dt.Rows[0]["EMP_CODE"]);
            Assert.Equal(System.DBNull.Value, dt.Rows[1]["EMP_CODE"]);
        }

        [Fact]
        public void GetEmpNobyPayTypeAndTenureServiceKeepsOnlyEmployeesWithSuchEmployment()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Worked filter for P and M: E1 is M and has a P record, though its later record is C;
            // E2 is M but only has C; E3 has P but is H. Only E1 fits.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_TYPE) VALUES ('E1', 'M'), ('E2', 'M'), ('E3', 'H')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (ID, EMP_NO, TENURE_SERV, EFFECTIVE_DATE) VALUES "
                + "(1, 'E1', 'P', '2020-01-01'), (2, 'E1', 'C', '2022-01-01'), (3, 'E2', 'C', '2020-01-01'), (4, 'E3', 'P', '2020-01-01')");
            AllowMapping obj = new AllowMapping { EMPTYPE = "P", PAYTYPE = "M" };

            DataTable dt = new EmployeeDAL().GetEmpNobyPayTypeAndTenureService(obj, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
        }

        [Fact]
        public void InsertAutoGenerateEmpNoReturnsTheNewNumber()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmployeeDAL dal = new EmployeeDAL();
            string first = null, second = null;

            // Both calls return 0, and the new number comes back through the ref argument, 1 then
            // 2.
            Assert.Equal(0, dal.InsertAutoGenerateEmpNo("U1", ref first, dbconn));
            Assert.Equal(0, dal.InsertAutoGenerateEmpNo("U2", ref second, dbconn));

            Assert.Equal("1", first);
            Assert.Equal("2", second);
            // The generator row for number 2 holds the second caller's user id.
            Assert.Equal("U2", Rows(dbconn, "SELECT USERID FROM EMPNO_GENERATOR WHERE AUTOGENERATE = 2").Rows[0]["USERID"]);
        }

        [Fact]
        public void SelectAndInsertDynamicallyCopiesTheRowsBesideTheIdentityColumn()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // These two rows receive AUTOGENERATE 1 and 2, which the copies below build on.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPNO_GENERATOR (USERID) VALUES ('U1'), ('U2')");

            // the columns come from INFORMATION_SCHEMA.COLUMNS, less the identity (COLUMNPROPERTY(OBJECT_ID(..), .., 'ISIDENTITY'))
            DataTable dt = new SQLDAL().SelectAndInsertDynamically("SELECT ", "EMPNO_GENERATOR", "AUTOGENERATE = 2", "", dbconn);

            // The copy of row 2 is written as a new row with the next identity, 3, keeping USERID
            // U2, and that new row is what comes back.
            Assert.Single(dt.Rows);
            Assert.Equal(3, dt.Rows[0]["AUTOGENERATE"]);
            Assert.Equal("U2", dt.Rows[0]["USERID"]);

            // a condition with a quoted value is run as written
            dt = new SQLDAL().SelectAndInsertDynamically("SELECT ", "EMPNO_GENERATOR", "USERID = 'U1'", "", dbconn);

            Assert.Single(dt.Rows);
            // The second copy follows with identity 4.
            Assert.Equal(4, dt.Rows[0]["AUTOGENERATE"]);
            Assert.Equal("U1", dt.Rows[0]["USERID"]);
        }

        [Fact]
        public void SalarySavedEncryptedReadsBackAsTheSameAmount()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // IsEncrypt T makes the DAL write and read the salary columns in encrypted form.
            dbconn.IsEncrypt = "T";
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO) VALUES ('C1', 'E1')");
            ImportModuleDAL dal = new ImportModuleDAL();

            // The amounts go in as strings and the row is found by CAREERID.
            dal.UPDATE_SALARY_RECALCULATE(new EMPPROS_OBJ { CAREERID = "C1", NEW_SALARY = "3500.50", OLD_SALARY = "3000", INCREMENT_AMT = "500.50" }, dbconn);
            // The read goes by EMP_NO, which points to the same row, and returns decimals.
            DataTable dt = dal.LOAD_ALL_EMP_PROS_BY_EMPNO(new EMPPROS_KEY { EMP_NO = "E1" }, dbconn);

            Assert.Equal(3500.50m, dt.Rows[0]["NEW_SALARY"]);
            Assert.Equal(3000m, dt.Rows[0]["OLD_SALARY"]);
            Assert.Equal(500.50m, dt.Rows[0]["INCREMENT_AMT"]);
            // stored as cipher text: key GUID, IV and one AES block
            Assert.Equal(48, Rows(dbconn, "SELECT DATALENGTH(NEW_SALARY) L FROM EMP_PROS").Rows[0]["L"]);
        }
    }
}
