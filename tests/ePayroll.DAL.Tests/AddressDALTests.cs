/*
 * Exercises AddressDAL against a database opened by StandInDatabase. One test inserts an
 * employee's address, looks up its generated id by employee number and address type, then reads
 * the row back by that id and by the employee. The other seeds company addresses and code
 * descriptions and checks that GetAddress joins them. The round trip depends on call order,
 * because LoadAddressByID needs the ID that GetIDByEmpNoAndAddressType returns.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class AddressDALTests
    {
        [Fact]
        public void InsertNewAddressThenLoadByItsIDAndByTheEmployee()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The employee row has to exist before the address is inserted. Its IS_EPF_OLD value
            // of 'Y' is what LoadAddressByEmpNo is later expected to return alongside the address.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, IS_EPF_OLD) VALUES ('E01', 'Y')");
            AddressDAL dal = new AddressDAL();
            Address address = new Address();
            address.Emp_no = "E01";
            address.Type = "1";
            address.Address1 = "12 Jalan Ampang";
            address.State = "Selangor";
            address.Postal = "50450";
            address.Level = "05";
            address.Country.Name = "MALAYSIA";
            address.IS_IRAS_ADDRESS = "Y";
            dal.InsertNewAddress(address, dbconn);

            DataTable ids = dal.GetIDByEmpNoAndAddressType("E01", "1", dbconn);
            Assert.Single(ids.Rows);
            // The generated id comes back in the ADDRESSID column. It is copied onto the same
            // Address object so that LoadAddressByID selects the row just inserted.
            address.ID = ids.Rows[0]["ADDRESSID"].ToString();
            DataTable dt = dal.LoadAddressByID(address, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("12 Jalan Ampang", dt.Rows[0]["ADDRESS1"]);
            // The State property is expected back from the CITY column, not from a column named
            // STATE.
            Assert.Equal("Selangor", dt.Rows[0]["CITY"]);
            Assert.Equal("50450", dt.Rows[0]["POSTAL"]);
            Assert.Equal("05", dt.Rows[0]["LEVEL"]);
            Assert.Equal("MALAYSIA", dt.Rows[0]["COUNTRY"]);
            // IS_IRAS_ADDRESS, set to 'Y' on insert, is expected back in the ISDEFAULT column.
            Assert.Equal("Y", dt.Rows[0]["ISDEFAULT"]);
            Employee employee = new Employee();
            employee.No = "E01";
            DataTable byEmployee = dal.LoadAddressByEmpNo(employee, dbconn);
            Assert.Single(byEmployee.Rows);
            Assert.Equal("Y", byEmployee.Rows[0]["IS_EPF_OLD"]);
            Assert.Equal(address.ID, byEmployee.Rows[0]["ADDRESSID"].ToString());
        }

        [Fact]
        public void GetAddressDescribesTheDesignationOfEachCompanyInTheList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Addresses (CompanyCode, AddressType, Address1, Designation) VALUES ('KLX', 'C', 'Jalan KL', 'HRM'), ('PGX', 'C', 'Jalan Penang', 'FIN')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HRM', 'OCU', 'Human Resource Manager'), ('FIN', 'OCU', 'Finance Manager')");
            // COMPANYCODE is passed as one comma-separated string. Rows for both KLX and PGX are
            // expected, so GetAddress has to treat the string as a list of codes.
            Dictionary<string, object> param = new Dictionary<string, object> { { "COMPANYCODE", "KLX,PGX" } };

            DataTable dt = new AddressDAL().GetAddress(dbconn, param, "Address");

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Equal(2, dt.Rows.Count);
            // DesignationDesc comes from the CODE row in category OCU whose CODE equals the
            // address's Designation; for example, HRM gives Human Resource Manager.
            Assert.Equal("Human Resource Manager", dt.Select("COMPANYCODE = 'KLX'")[0]["DesignationDesc"]);
            Assert.Equal("Finance Manager", dt.Select("COMPANYCODE = 'PGX'")[0]["DesignationDesc"]);
        }
    }
}
