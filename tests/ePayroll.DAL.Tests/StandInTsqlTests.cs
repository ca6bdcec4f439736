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
        private static DataTable Rows(DbConnect dbconn, string sql)
        {
            DataTable dt = new DataTable();
            Assert.True(dbconn.FillTable(sql, dbconn.dbTrans, dt, null), dbconn.ErrMsg);
            return dt;
        }

        [Fact]
        public void InitializeBatchCopiesLastYearsBatchesAndAddsTheDefaults()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO BATCH (BATCH_GROUP, DESCRIPTION, PERIOD, CYCLE, QUERY_DATA, REPORTID) VALUES ('STAFF', 'Staff', '202303', 'M', 'A=1', 7)");
            StandInDatabase.Execute(dbconn, "INSERT INTO BATCH (BATCH_GROUP, DESCRIPTION, PERIOD, CYCLE, QUERY_DATA, REPORTID) VALUES ('OLD', 'Old', '202403', 'M', '', 0)");

            new BatchDAL().InitializeBatch(new Period { IniYear = "2024" }, dbconn);

            DataTable copied = Rows(dbconn, "SELECT BATCH_GROUP, DESCRIPTION, CYCLE, QUERY_DATA, REPORTID FROM BATCH WHERE PERIOD = '202403' AND BATCH_GROUP <> 'DEFAULT'");
            Assert.Single(copied.Rows);
            Assert.Equal("STAFF", copied.Rows[0]["BATCH_GROUP"]);
            Assert.Equal("Staff", copied.Rows[0]["DESCRIPTION"]);
            Assert.Equal("M", copied.Rows[0]["CYCLE"]);
            Assert.Equal("A=1", copied.Rows[0]["QUERY_DATA"]);
            Assert.Equal(7, copied.Rows[0]["REPORTID"]);
            // 12 months of 2024, each with a DEFAULT batch for the cycles M, E, B, S, 1 to 5
            Assert.Equal(12 * 9, Rows(dbconn, "SELECT * FROM BATCH WHERE PERIOD LIKE '2024%' AND BATCH_GROUP = 'DEFAULT'").Rows.Count);
            Assert.Empty(Rows(dbconn, "SELECT * FROM BATCH WHERE BATCH_GROUP = 'OLD'").Rows);
        }

        [Fact]
        public void UpdateEmpCodeWithEmpNoRunsItsSpExecutesqlWhenTheColumnExists()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO) VALUES ('E01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO) VALUES ('E02')");

            new EmployeeDAL().UpdateEmpCodeWithEmpNo("E01", dbconn);

            DataTable dt = Rows(dbconn, "SELECT EMP_NO, EMP_CODE FROM EMP_PROS ORDER BY EMP_NO");
            Assert.Equal("E01", dt.Rows[0]["EMP_CODE"]);
            Assert.Equal(System.DBNull.Value, dt.Rows[1]["EMP_CODE"]);
        }

        [Fact]
        public void GetEmpNobyPayTypeAndTenureServiceKeepsOnlyEmployeesWithSuchEmployment()
        {
            DbConnect dbconn = StandInDatabase.Open();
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

            Assert.Equal(0, dal.InsertAutoGenerateEmpNo("U1", ref first, dbconn));
            Assert.Equal(0, dal.InsertAutoGenerateEmpNo("U2", ref second, dbconn));

            Assert.Equal("1", first);
            Assert.Equal("2", second);
            Assert.Equal("U2", Rows(dbconn, "SELECT USERID FROM EMPNO_GENERATOR WHERE AUTOGENERATE = 2").Rows[0]["USERID"]);
        }

        [Fact]
        public void SelectAndInsertDynamicallyCopiesTheRowsBesideTheIdentityColumn()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPNO_GENERATOR (USERID) VALUES ('U1'), ('U2')");

            // the columns come from INFORMATION_SCHEMA.COLUMNS, less the identity (COLUMNPROPERTY(OBJECT_ID(..), .., 'ISIDENTITY'))
            DataTable dt = new SQLDAL().SelectAndInsertDynamically("SELECT ", "EMPNO_GENERATOR", "AUTOGENERATE = 2", "", dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(3, dt.Rows[0]["AUTOGENERATE"]);
            Assert.Equal("U2", dt.Rows[0]["USERID"]);
        }
    }
}
