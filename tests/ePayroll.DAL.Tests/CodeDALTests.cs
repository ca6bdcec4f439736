/*
 * Covers four areas of CodeDAL: code rows with their extra country, SOCSO and method columns,
 * codes reached through OCCU_MAP mappings, department mappings saved and updated by id, and the
 * cost-centre listing. Each test seeds or writes its own rows and reads them back through a
 * CodeDAL load. Tests that update by id rely on the first inserted row taking id 1.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CodeDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadByIDWithTheMalaysianColumns()
        {
            DbConnect dbconn = StandInDatabase.Open();
            CodeDAL dal = new CodeDAL();
            Code code = new Code { CODE = "NAT1", DESC = "Local", IsActive = 1, GroupCode = "G1", CodeComplete1 = "NATIONAL_CODE", CodeComplete2 = "NAT_DESC", COUNTRY = "MALAYSIA", SOCSO_CODE = "S1", METHOD = "M1" };
            code.Category.Code = "NAT";
            dal.Insert(code, dbconn);
            // A second NAT code shares the category object, so LoadCodeByCategory later finds two
            // rows.
            dal.Insert(new Code { CODE = "OTHER", DESC = "Other", Category = code.Category }, dbconn);
            // Row 1 is updated to description Citizen, inactive, SOCSO S2 and method M2; CODE,
            // group and completion columns keep their inserted values.
            code.ID = "1"; code.DESC = "Citizen"; code.IsActive = 0; code.SOCSO_CODE = "S2"; code.METHOD = "M2";
            dal.Update(code, dbconn);

            DataRow r = dal.LoadDataByID(code, dbconn).Rows[0];

            Assert.Equal("NAT1", r["CODE"]);
            Assert.Equal("Citizen", r["DESC"]);
            Assert.Equal("NAT", r["CATEGORY"]);
            Assert.Equal(0, Convert.ToInt32(r["ISACTIVE"]));
            Assert.Equal("G1", r["GROUPCODE"]);
            Assert.Equal("NATIONAL_CODE", r["CODE_COMPLETE1"]);
            Assert.Equal("NAT_DESC", r["CODE_COMPLETE2"]);
            Assert.Equal("S2", r["SOCSO_CODE"]);
            Assert.Equal("M2", r["METHOD"]);
            Assert.Equal(2, dal.LoadCodeByCategory("NAT", dbconn).Rows.Count);
        }

        [Fact]
        public void LoadCodeEmptTypeAndCodeAndJobGradeWithNoJobGradeListsEveryMappedCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The GRP_OCU mapping links P to the CLERK code and job grade J1, and the CLERK row
            // sits in category OCU.
            StandInDatabase.Execute(dbconn, "INSERT INTO OCCU_MAP (MAP_TYPE, MAP_CODE1, MAP_CODE2, MAP_CODE3) VALUES ('GRP_OCU', 'P', 'CLERK', 'J1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY, IsActive) VALUES ('CLERK', 'Clerk', 'OCU', 1)");
            WageHeader header = new WageHeader();
            header.CodeType = "OCU";
            // The header names code type OCU, map code P and map type GRP_OCU; with no job grade
            // set, the load is expected to return every code mapped for P, here just Clerk with
            // J1.
            header.OccuMap.Code = "P";
            header.OccuMap.mapType = "GRP_OCU";

            DataTable dt = new CodeDAL().LoadCodeEmptTypeAndCodeAndJobGradeDataTable(header, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("Clerk", dt.Rows[0]["DESC"]);
            Assert.Equal("J1", dt.Rows[0]["JOBGRADE"]);
        }

        [Fact]
        public void ASavedDepartmentMappingUpdatesByItsID()
        {
            DbConnect dbconn = StandInDatabase.Open();
            CodeDAL dal = new CodeDAL();
            // The mapping of HR to cost centre CC1, division D1 and section S1 under DEP_MAP takes
            // id 1, which the update then uses to switch the cost centre to CC2.
            dal.SaveMapping(new OccuMap { Code = "HR", Code2 = "CC1", Code3 = "D1", Code4 = "S1", mapType = "DEP_MAP" }, dbconn);

            dal.UpdateMapping(new OccuMap { Id = "1", Code = "HR", Code2 = "CC2", Code3 = "D1", Code4 = "S1", mapType = "DEP_MAP" }, dbconn);

            DataTable dt = dal.GetCostDivSecByDepCode("HR", dbconn);
            // A single row shows that the update replaced the mapping rather than adding a second
            // one.
            Assert.Single(dt.Rows);
            Assert.Equal("CC2", dt.Rows[0]["CCODE"]);
        }

        [Fact]
        public void GetAllCostCentreAndDescKeepsACostCentreWhoseCodeIsAlsoInAnEarlierCategory()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // HR appears under both DEP and CST, with the DEP row inserted first, while IT is CST
            // only.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('HR', 'Human resources', 'DEP'), ('HR', 'HR cost', 'CST'), ('IT', 'IT cost', 'CST')");

            DataTable dt = new CodeDAL().GetAllCostCentreAndDesc(dbconn);

            // Both CST codes are listed, and HR's row carries its CST description rather than the
            // department one.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("HR cost", dt.Rows[0]["DESCRIPTION"]);
        }
    }
}
