/*
 * Reads and writes rows of the Addresses table for companies and employees through a DbConnect
 * object that the caller creates and passes into each method. Every method except GetAddress
 * follows the same steps: it builds SQL text with @ placeholders, rewrites each @ to
 * dbconn.ParamSyntax, and fills the shared param field with keys built from that same prefix. It
 * then runs the statement with dbconn.dbTrans and turns a non-empty dbconn.ErrMsg into an
 * exception. The param field is rebuilt at the start of each such call and set to null in its
 * finally block, so it holds only the parameters of the call in progress. The writers differ in
 * which set of columns they fill and in how they pick the target row: by company code with country
 * and type, by employee number with type, or by ADDRESSID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Keeps no data between calls apart from the param field. Each method hands dbconn.dbTrans to
    /// the query, so calls made with one DbConnect run under whatever dbTrans that object carries
    /// at the time.
    /// </summary>
    public class AddressDAL
    {
        /// <summary>
        /// Parameter dictionary of the call in progress. Because all methods share this one
        /// instance field, a single AddressDAL should serve one call at a time, or one call's
        /// dictionary would replace another's.
        /// </summary>
        private Dictionary<string, object> param;

        public const string tablename = @"Addresses";

        public AddressDAL() { }

        /// <summary>
        /// Inserts a company-level address row with no EMP_NO. CompanyCode is read from
        /// address.Company.Code and Country from address.Country.Name, so both Company and Country
        /// must be non-null. Otherwise the dictionary initializer throws before the try block and
        /// before any SQL runs.
        /// </summary>
        public void Insert(Address address, DbConnect dbconn)
        {
            // Column list and VALUES list pair up by position, while the dictionary below pairs
            // with the placeholders by name. Adding a column therefore means touching three
            // places: the column list, the VALUES list and the dictionary.
            string sqlstr = @"INSERT INTO Addresses
(
[Address1],
[Address2],
[Address3],
[Country],
[Designation],
[CompanyCode],
[Email],
[EmergencyContact],
[FaxNumber],
[OfficeExt],
[OfficeFax],
[OfficeMail],
[OfficePhone],
[PhoneNumber],
[Postal],
[PagerNumber],
[AddressType])
Values(
@Address1,
@Address2,
@Address3,
@Country,
@Designation,
@CompanyCode,
@Email,
@EmergencyContact,
@FaxNumber,
@OfficeExt,
@OfficeFax,
@OfficeMail,
@OfficePhone,
@PhoneNumber,
@Postal,
@PagerNumber,
@AddressType
)";
            // Rewrites every @ in the text, not only the placeholders, so the statement must hold
            // no other @ characters. For example, if ParamSyntax were ":", then @Address1 would
            // become :Address1, and the key below would be built the same way.
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // Each key is ParamSyntax plus the placeholder name, so it equals the rewritten
            // placeholder text exactly. The entries are listed in a different order from the
            // columns and match them by key, and each property value is passed as it stands.
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "Address1", address.Address1},
                                                   {dbconn.ParamSyntax + "Address2", address.Address2},
                                                   {dbconn.ParamSyntax + "Address3", address.Address3},
                                                   {dbconn.ParamSyntax + "Country", address.Country.Name},
                                                   {dbconn.ParamSyntax + "Designation", address.Designation},
                                            
                                                   {dbconn.ParamSyntax + "Email", address.Email},
                                                   {dbconn.ParamSyntax + "EmergencyContact", address.EmergencyContact},
                                                   {dbconn.ParamSyntax + "FaxNumber", address.FaxNumber},
                                                   {dbconn.ParamSyntax + "OfficeExt", address.OfficeExt},
                                                   {dbconn.ParamSyntax + "OfficeFax", address.OfficeFax},
                                            
                                                   {dbconn.ParamSyntax + "OfficeMail", address.OfficeMail},
                                                   {dbconn.ParamSyntax + "OfficePhone", address.OfficePhone},
                                              
                                                   {dbconn.ParamSyntax + "PhoneNumber", address.PhoneNumber},
                                                   {dbconn.ParamSyntax + "Postal", address.Postal},
                                                   {dbconn.ParamSyntax + "PagerNumber", address.PagerNumber},  
                                                   {dbconn.ParamSyntax + "CompanyCode", address.Company.Code},
                                                   {dbconn.ParamSyntax + "AddressType", address.Type}  
                                                   };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                // Failure is detected from dbconn.ErrMsg after the call: any message that is
                // non-blank after trimming becomes a new Exception carrying that text. ErrMsg must
                // not be null at this point, since Trim is called on it directly.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                // Runs on success and on failure, so the field never keeps a dictionary after the
                // method returns or throws.
                param = null;
            }
        }

        /// <summary>
        /// Updates the contact columns of the rows matched by CompanyCode, Country name and
        /// AddressType together. Those three values select the rows and are themselves left
        /// unchanged. Every matching row is updated, whether none, one or several match, and no
        /// count is returned to the caller.
        /// </summary>
        public void Update(Address address, DbConnect dbconn)
        {
            // The SET list covers the same contact columns that Insert writes, except CompanyCode,
            // Country and AddressType, which appear only in the WHERE clause.
            string sqlstr = @"Update Addresses
 Set
[Address1]=@Address1,
[Address2]=@Address2,
[Address3]=@Address3,
[Designation]=@Designation,
[Email]=@Email,
[EmergencyContact]=@EmergencyContact,
[FaxNumber]=@FaxNumber,
[OfficeExt]=@OfficeExt,
[OfficeFax]=@OfficeFax,
[OfficeMail]=@OfficeMail,
[OfficePhone]=@OfficePhone,
[PhoneNumber]=@PhoneNumber,
[PagerNumber]=@PagerNumber,
[Postal]=@Postal 
where
[CompanyCode]=@CompanyCode
and
[Country]=@Country
and
[AddressType]=@AddressType";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // Same key set as Insert. Company and Country must again be non-null, since their Code
            // and Name are read while the dictionary is built.
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "Address1", address.Address1},
                                                   {dbconn.ParamSyntax + "Address2", address.Address2},
                                                   {dbconn.ParamSyntax + "Address3", address.Address3},
                                                   {dbconn.ParamSyntax + "Country", address.Country.Name},
                                                   {dbconn.ParamSyntax + "Designation", address.Designation},
                                            
                                                   {dbconn.ParamSyntax + "Email", address.Email},
                                                   {dbconn.ParamSyntax + "EmergencyContact", address.EmergencyContact},
                                                   {dbconn.ParamSyntax + "FaxNumber", address.FaxNumber},
                                                   {dbconn.ParamSyntax + "OfficeExt", address.OfficeExt},
                                                   {dbconn.ParamSyntax + "OfficeFax", address.OfficeFax},
                                            
                                                   {dbconn.ParamSyntax + "OfficeMail", address.OfficeMail},
                                                   {dbconn.ParamSyntax + "OfficePhone", address.OfficePhone},
                                              
                                                   {dbconn.ParamSyntax + "PhoneNumber", address.PhoneNumber},
                                                   {dbconn.ParamSyntax + "Postal", address.Postal},
                                                   {dbconn.ParamSyntax + "PagerNumber", address.PagerNumber},  
                                                   {dbconn.ParamSyntax + "CompanyCode", address.Company.Code},
                                                   {dbconn.ParamSyntax + "AddressType", address.Type}    
                                                   };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Removes every address row whose CompanyCode equals company.Code, whatever its
        /// AddressType or EMP_NO. The company argument must be non-null.
        /// </summary>
        public void DeletebyCompany(Company company, DbConnect dbconn)
        {
            string sqlstr = @"Delete From Addresses
where
[CompanyCode]=@CompanyCode";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // The single entry pairs with @CompanyCode by name. Key matching is exact text, so the
            // key spelling must match the placeholder as written.
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "CompanyCode", company.Code}};
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Returns the company's contact address as a DataTable with the columns Address1,
        /// Address2, OFFICEPHONE and OFFICEMAIL, taken only from rows whose AddressType is 'C'.
        /// </summary>
        public DataTable LoadAddressByCompamy(Company company, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // TOP 1 limits the result to one row. With no ORDER BY, the database decides which row
            // comes back when several match. The type 'C' is written into the text rather than
            // passed as a parameter.
            string sqlCmd = "select top 1 Address1,Address2,OFFICEPHONE,OFFICEMAIL from Addresses where AddressType='C' and COMPANYCODE=@COMPANYCODE ";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // The key is spelled COMPANYCODE in upper case to match the upper-case placeholder in
            // this query.
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "COMPANYCODE", company.Code}};
            try
            {
                // dt starts out as an empty table and is filled through the ref argument. When
                // nothing matches and ErrMsg stays blank, the caller receives a table with zero
                // rows.
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns one employee's addresses of a single type, each joined to that employee's
        /// EMPLOYEE row. obj.Address must be set, because its Type supplies the second filter.
        /// </summary>
        public DataTable LoadAddressByEmpNoAndType(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // SELECT * brings in every column of both tables, and IS_EPF_OLD is then listed again,
            // so the result carries EMP_NO from both tables and IS_EPF_OLD twice. The inner join
            // leaves out any address row whose EMP_NO has no EMPLOYEE row.
            string sqlCmd = @"SELECT *,IS_EPF_OLD FROM Addresses,EMPLOYEE WHERE 
 EMPLOYEE.EMP_NO = Addresses.EMP_NO AND Addresses.EMP_NO=@EMP_NO AND ADDRESSTYPE=@ADDRESSTYPE";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // EMP_NO comes from the Employee and ADDRESSTYPE from its Address.
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "EMP_NO", obj.No},
                                                   {dbconn.ParamSyntax + "ADDRESSTYPE", obj.Address.Type}};
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Counts the address rows for obj.No with type obj.Address.Type. Unlike
        /// LoadAddressByEmpNoAndType it does not join EMPLOYEE, so rows with no matching employee
        /// are counted as well.
        /// </summary>
        public int LoadCountAddressByEmpNoAndType(Employee obj, DbConnect dbconn)
        {
            // Starts at zero and is passed by ref to ExecuteScalar, which is how the count reaches
            // the caller.
            int i=0; 
            string sqlCmd = @"SELECT
COUNT(*)
FROM Addresses
WHERE
[EMP_NO]=@EMP_NO AND ADDRESSTYPE=@ADDRESSTYPE";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "EMP_NO", obj.No},
                                                   {dbconn.ParamSyntax + "ADDRESSTYPE", obj.Address.Type}};
            try
            {
                dbconn.ExecuteScalar(sqlCmd, dbconn.dbTrans, ref i, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
            return i;
        }

        /// <summary>
        /// Inserts a structured address for employee obj.No, built from block, street, level, unit
        /// and building fields. obj.Address and its Country must be non-null.
        /// </summary>
        public void InsertFormatAddress(Employee obj, DbConnect dbconn)
        {
            // Writes MOBILENUMBER but none of the free-form lines Address1 to Address3. Those
            // lines are written by InsertUnFormatAddress.
            string sqlstr = @"INSERT INTO Addresses
 (EMP_NO,
 BLOCKNO,
 STREETNAME,
 LEVEL,
 UNIT,
 BUILDING,
 COUNTRY,
 POSTAL,
 OFFICEPHONE,
 OFFICEEXT,
 PHONENUMBER,
 MOBILENUMBER,
 EMAIL,
 FAXNUMBER,
 ADDRESSTYPE)
 VALUES 
 (@EMP_NO,
 @BLOCKNO,
 @STREETNAME,
 @LEVEL,
 @UNIT,
 @BUILDING,
 @COUNTRY,
 @POSTAL,
 @OFFICEPHONE,
 @OFFICEEXT,
 @PHONENUMBER,
 @MOBILENUMBER,
 @EMAIL,
 @FAXNUMBER,
 @ADDRESSTYPE)";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // s ends up referring to obj.Address, so every value below except EMP_NO is read from
            // the employee's own Address object.
            Address s = new Address();
            s = obj.Address;
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "EMP_NO", obj.No},
                                                   {dbconn.ParamSyntax + "BLOCKNO", s.BlockNo},
                                                   {dbconn.ParamSyntax + "STREETNAME", s.StreetName},
                                                   {dbconn.ParamSyntax + "LEVEL", s.Level},
                                                   {dbconn.ParamSyntax + "UNIT", s.Unit},
                                                   {dbconn.ParamSyntax + "BUILDING", s.Building},
                                                   {dbconn.ParamSyntax + "COUNTRY", s.Country.Name},
                                                   {dbconn.ParamSyntax + "POSTAL", s.Postal},
                                                   {dbconn.ParamSyntax + "OFFICEPHONE", s.OfficePhone},
                                                   {dbconn.ParamSyntax + "OFFICEEXT", s.OfficeExt},
                                                   {dbconn.ParamSyntax + "PHONENUMBER", s.PhoneNumber},
                                                   {dbconn.ParamSyntax + "MOBILENUMBER", s.MobileNumber},
                                                   {dbconn.ParamSyntax + "EMAIL", s.Email},
                                                   {dbconn.ParamSyntax + "FAXNUMBER", s.FaxNumber},
                                                   {dbconn.ParamSyntax + "ADDRESSTYPE", s.Type}
                                                   };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Rewrites the structured columns of the rows whose ADDRESSID equals address.ID. EMP_NO
        /// and ADDRESSTYPE are left as stored. An ID that matches no row changes nothing.
        /// </summary>
        public void UpdateFormatAddress(Address address, DbConnect dbconn)
        {
            // LEVEL appears here without the brackets that the SELECT queries further down put
            // around it.
            string sqlstr = @"UPDATE Addresses
 SET 
 BLOCKNO = @BLOCKNO,
 STREETNAME = @STREETNAME,
 LEVEL = @LEVEL,
 UNIT = @UNIT,
 BUILDING = @BUILDING,
 COUNTRY = @COUNTRY,
 POSTAL = @POSTAL,
 OFFICEPHONE = @OFFICEPHONE,
 OFFICEEXT = @OFFICEEXT,
 PHONENUMBER = @PHONENUMBER,
 MOBILENUMBER = @MOBILENUMBER,
 EMAIL = @EMAIL,
 FAXNUMBER = @FAXNUMBER
 WHERE ADDRESSID = @ADDRESSID";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // ADDRESSID is used only in the WHERE clause, so address.ID must hold the stored ID.
            // Every other entry overwrites its column, so the Address must carry all current
            // values, not only the ones that changed.
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "BLOCKNO", address.BlockNo},
                                                   {dbconn.ParamSyntax + "STREETNAME", address.StreetName},
                                                   {dbconn.ParamSyntax + "LEVEL", address.Level},
                                                   {dbconn.ParamSyntax + "UNIT", address.Unit},
                                                   {dbconn.ParamSyntax + "BUILDING", address.Building},
                                                   {dbconn.ParamSyntax + "COUNTRY", address.Country.Name},
                                                   {dbconn.ParamSyntax + "POSTAL", address.Postal},
                                                   {dbconn.ParamSyntax + "OFFICEPHONE", address.OfficePhone},
                                                   {dbconn.ParamSyntax + "OFFICEEXT", address.OfficeExt},
                                                   {dbconn.ParamSyntax + "PHONENUMBER", address.PhoneNumber},
                                                   {dbconn.ParamSyntax + "MOBILENUMBER", address.MobileNumber},
                                                   {dbconn.ParamSyntax + "EMAIL", address.Email},
                                                   {dbconn.ParamSyntax + "FAXNUMBER", address.FaxNumber},
                                                   {dbconn.ParamSyntax + "ADDRESSID", address.ID}
                                                   };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Inserts a free-form address for employee obj.No, using the lines Address1 to Address3
        /// plus the contact, spouse and office fields of obj.Address. The CITY column is filled
        /// from Address.State.
        /// </summary>
        public void InsertUnFormatAddress(Employee obj, DbConnect dbconn)
        {
            string sqlstr = @"INSERT INTO Addresses
(
[EMP_NO],
[HOMENO],
[SPOUSENAME],
[EMERGENCYCONTACT],
[CONTACTRELATIONSHIP],
[ADDRESS1],
[ADDRESS2],
[ADDRESS3],
[STREETNAME],
[COUNTRY],
[EMAIL],
[FAXNUMBER],
[CITY],
[OFFICEEXT],
[OFFICEFAX],
[OFFICEMAIL],
[OFFICEPHONE],
[PHONENUMBER],
[MOBILENUMBER],
[POSTAL],
[ADDRESSTYPE])
VALUES(
@EMP_NO,
@HOMENO,
@SPOUSENAME,
@EMERGENCYCONTACT,
@CONTACTRELATIONSHIP,
@ADDRESS1,
@ADDRESS2,
@ADDRESS3,
@STREETNAME,
@COUNTRY,
@EMAIL,
@FAXNUMBER,
@CITY,
@OFFICEEXT,
@OFFICEFAX,
@OFFICEMAIL,
@OFFICEPHONE,
@PHONENUMBER,
@MOBILENUMBER,
@POSTAL,
@ADDRESSTYPE
)";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            Address s = new Address();
            s = obj.Address;
            // Twenty-one entries match the twenty-one placeholders in the text. CITY is listed
            // last but still pairs with its placeholder by name.
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "EMP_NO", obj.No},
                                                   {dbconn.ParamSyntax + "HOMENO", s.HomeNo},
                                                   {dbconn.ParamSyntax + "SPOUSENAME", s.SpouseName},
                                                   {dbconn.ParamSyntax + "EMERGENCYCONTACT", s.EmergencyContact},
                                                   {dbconn.ParamSyntax + "CONTACTRELATIONSHIP", s.ContactRelationship},
                                                   {dbconn.ParamSyntax + "ADDRESS1", s.Address1},
                                                   {dbconn.ParamSyntax + "ADDRESS2", s.Address2},
                                                   {dbconn.ParamSyntax + "ADDRESS3", s.Address3},
                                                   {dbconn.ParamSyntax + "STREETNAME", s.StreetName},
                                                   {dbconn.ParamSyntax + "COUNTRY", s.Country.Name},
                                                   {dbconn.ParamSyntax + "EMAIL", s.Email},
                                                   {dbconn.ParamSyntax + "FAXNUMBER", s.FaxNumber},
                                                   {dbconn.ParamSyntax + "OFFICEEXT", s.OfficeExt},
                                                   {dbconn.ParamSyntax + "OFFICEFAX", s.OfficeFax},
                                                   {dbconn.ParamSyntax + "OFFICEMAIL", s.OfficeMail},
                                                   {dbconn.ParamSyntax + "OFFICEPHONE", s.OfficePhone},
                                                   {dbconn.ParamSyntax + "PHONENUMBER", s.PhoneNumber},
                                                   {dbconn.ParamSyntax + "MOBILENUMBER", s.MobileNumber},
                                                   {dbconn.ParamSyntax + "POSTAL", s.Postal},
                                                   {dbconn.ParamSyntax + "ADDRESSTYPE", s.Type},
                                                   {dbconn.ParamSyntax + "CITY", s.State}   
                                                   };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Rewrites the free-form columns of the rows whose ADDRESSID equals address.ID, keeping
        /// EMP_NO and ADDRESSTYPE. As on insert, CITY takes its value from State.
        /// </summary>
        public void UpdateUnFormatAddress(Address address, DbConnect dbconn)
        {
            string sqlstr = @"UPDATE Addresses
 SET
[HOMENO]=@HOMENO,
[SPOUSENAME]=@SPOUSENAME,
[EMERGENCYCONTACT]=@EMERGENCYCONTACT,
[CONTACTRELATIONSHIP]=@CONTACTRELATIONSHIP,
[ADDRESS1]=@ADDRESS1,
[ADDRESS2]=@ADDRESS2,
[ADDRESS3]=@ADDRESS3,
[STREETNAME]=@STREETNAME,
[COUNTRY]=@COUNTRY,
[EMAIL]=@EMAIL,
[FAXNUMBER]=@FAXNUMBER,
[OFFICEEXT]=@OFFICEEXT,
[OFFICEFAX]=@OFFICEFAX,
[OFFICEMAIL]=@OFFICEMAIL,
[OFFICEPHONE]=@OFFICEPHONE,
[MOBILENUMBER]=@MOBILENUMBER,
[PHONENUMBER]=@PHONENUMBER,
[POSTAL]=@POSTAL, 
[CITY]=@CITY 
WHERE
[ADDRESSID]=@ADDRESSID";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // ADDRESSID is used only in the WHERE clause. Every other entry replaces its stored
            // column outright, so the Address must be fully populated and Country must be
            // non-null.
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "HOMENO", address.HomeNo},
                                                   {dbconn.ParamSyntax + "SPOUSENAME", address.SpouseName},
                                                   {dbconn.ParamSyntax + "EMERGENCYCONTACT", address.EmergencyContact},
                                                   {dbconn.ParamSyntax + "CONTACTRELATIONSHIP", address.ContactRelationship},
                                                   {dbconn.ParamSyntax + "ADDRESS1", address.Address1},
                                                   {dbconn.ParamSyntax + "ADDRESS2", address.Address2},
                                                   {dbconn.ParamSyntax + "ADDRESS3", address.Address3},
                                                   {dbconn.ParamSyntax + "STREETNAME", address.StreetName},
                                                   {dbconn.ParamSyntax + "COUNTRY", address.Country.Name},
                                                   {dbconn.ParamSyntax + "EMAIL", address.Email},
                                                   {dbconn.ParamSyntax + "FAXNUMBER", address.FaxNumber},
                                                   {dbconn.ParamSyntax + "OFFICEEXT", address.OfficeExt},
                                                   {dbconn.ParamSyntax + "OFFICEFAX", address.OfficeFax},
                                                   {dbconn.ParamSyntax + "OFFICEMAIL", address.OfficeMail},
                                                   {dbconn.ParamSyntax + "OFFICEPHONE", address.OfficePhone},
                                                   {dbconn.ParamSyntax + "MOBILENUMBER", address.MobileNumber},
                                                   {dbconn.ParamSyntax + "PHONENUMBER", address.PhoneNumber},
                                                   {dbconn.ParamSyntax + "POSTAL", address.Postal},
                                                   {dbconn.ParamSyntax + "ADDRESSID", address.ID},
                                                   {dbconn.ParamSyntax + "CITY", address.State}
                                                   };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Deletes all of one employee's address rows of the type given by empobj.Address.Type.
        /// empobj.Address must be non-null.
        /// </summary>
        public void DeleteByEmpNoAndType(Employee empobj, DbConnect dbconn)
        {
            string sqlstr = @"DELETE
FROM Addresses
WHERE
 [EMP_NO] = @EMP_NO AND [ADDRESSTYPE]=@ADDRESSTYPE";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "EMP_NO", empobj.No},
                                                   {dbconn.ParamSyntax + "ADDRESSTYPE", empobj.Address.Type}
                                                   };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Deletes one employee's address rows for several types in one statement. AddressType is a
        /// comma-separated list whose items may carry spaces and single quotes. Each item is bound
        /// as its own parameter, so none of the values enter the SQL text.
        /// </summary>
        public void DeleteFormatAndUnFormatByEmpNoAndType(string AddressType, string empNo, DbConnect dbconn)
        {
            // A null list is treated as empty. Split then returns one empty item, so the statement
            // becomes IN (@ADDRESSTYPE0) bound to "", which removes only rows whose type is the
            // empty string.
            string[] types = (AddressType ?? String.Empty).Split(',');
            List<string> typeParams = new List<string>();
            for (int n = 0; n < types.Length; n++)
            {
                // For example, "'A', 'B'" splits into "'A'" and " 'B'", which gives the
                // placeholders @ADDRESSTYPE0 and @ADDRESSTYPE1.
                typeParams.Add("@ADDRESSTYPE" + n);
            }
            // The placeholders are joined into the IN list, for example IN
            // (@ADDRESSTYPE0,@ADDRESSTYPE1). This happens before the @ rewrite below, so they
            // receive the connection prefix just like @EMP_NO does.
            string sqlstr = @"DELETE
FROM Addresses
WHERE
 [EMP_NO] = @EMP_NO AND [ADDRESSTYPE] IN (" + String.Join(",", typeParams.ToArray()) + ")";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                        {
                                {dbconn.ParamSyntax + "EMP_NO", empNo}
                        };
            for (int n = 0; n < types.Length; n++)
            {
                // Trim strips spaces and single quotes only from both ends, so "'A'" and " 'B'"
                // are bound as A and B. Each key reuses the index n from the first loop, so key
                // and placeholder line up one to one. A repeated item simply appears twice inside
                // IN.
                param.Add(dbconn.ParamSyntax + "ADDRESSTYPE" + n, types[n].Trim(' ', '\''));
            }
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Inserts a full address row that combines employee, company, structured and free-form
        /// columns from one Address object. EMP_NO comes from the Address's own Emp_no, not from an
        /// Employee. Country and Company must be non-null.
        /// </summary>
        public void InsertNewAddress(Address obj, DbConnect dbconn)
        {
            // Twenty-eight columns are written here, more than any other insert in this class.
            string sqlstr = @"INSERT INTO Addresses
 ([SpouseName] 
 ,[EMP_NO] 
 ,[Country] 
 ,[Address1] 
 ,[Address2] 
 ,[Address3] 
 ,[City] 
 ,[Postal] 
 ,[EmergencyContact] 
 ,[ContactRelationship] 
 ,[AddressType] 
 ,[PhoneNumber] 
 ,[MobileNumber] 
 ,[FaxNumber] 
 ,[Email] 
 ,[BlockNo] 
 ,[HomeNo] 
 ,[StreetName] 
 ,[Level] 
 ,[Unit] 
 ,[COMPANYCODE] 
 ,[DESIGNATION] 
 ,[BUILDING] 
 ,[OFFICEPHONE] 
 ,[OFFICEEXT] 
 ,[ISDEFAULT] 
 ,[OFFICEMAIL] 
 ,[OFFICEFAX]) 
 VALUES 
 (@SpouseName, 
 @EMP_NO, 
 @Country, 
 @Address1, 
 @Address2, 
 @Address3, 
 @City,  
 @Postal, 
 @EmergencyContact, 
 @ContactRelationship, 
 @AddressType, 
 @PhoneNumber, 
 @MobileNumber, 
 @FaxNumber, 
 @Email, 
 @BlockNo, 
 @HomeNo, 
 @StreetName, 
 @Level, 
 @Unit, 
 @COMPANYCODE, 
 @DESIGNATION, 
 @BUILDING, 
 @OFFICEPHONE, 
 @OFFICEEXT, 
 @ISDEFAULT, 
 @OFFICEMAIL, 
 @OFFICEFAX) ";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // City is filled from State and ISDEFAULT from IS_IRAS_ADDRESS. Every other entry
            // carries the property that matches its column name.
            param = new Dictionary<string, object>{
                                                   {dbconn.ParamSyntax + "SpouseName", obj.SpouseName},
                                                   {dbconn.ParamSyntax + "EMP_NO", obj.Emp_no},
                                                   {dbconn.ParamSyntax + "Country", obj.Country.Name},
                                                   {dbconn.ParamSyntax + "Address1", obj.Address1},
                                                   {dbconn.ParamSyntax + "Address2", obj.Address2},
                                                   {dbconn.ParamSyntax + "Address3", obj.Address3},
                                                   {dbconn.ParamSyntax + "City", obj.State},
                                                   {dbconn.ParamSyntax + "Postal", obj.Postal},
                                                   {dbconn.ParamSyntax + "EmergencyContact", obj.EmergencyContact},
                                                   {dbconn.ParamSyntax + "ContactRelationship", obj.ContactRelationship},
                                                   {dbconn.ParamSyntax + "AddressType", obj.Type},
                                                   {dbconn.ParamSyntax + "PhoneNumber", obj.PhoneNumber},
                                                   {dbconn.ParamSyntax + "MobileNumber", obj.MobileNumber},
                                                   {dbconn.ParamSyntax + "FaxNumber", obj.FaxNumber},
                                                   {dbconn.ParamSyntax + "Email", obj.Email},
                                                   {dbconn.ParamSyntax + "BlockNo", obj.BlockNo},
                                                   {dbconn.ParamSyntax + "HomeNo", obj.HomeNo},
                                                   {dbconn.ParamSyntax + "StreetName", obj.StreetName},
                                                   {dbconn.ParamSyntax + "Level", obj.Level},
                                                   {dbconn.ParamSyntax + "Unit", obj.Unit},
                                                   {dbconn.ParamSyntax + "COMPANYCODE", obj.Company.Code},
                                                   {dbconn.ParamSyntax + "DESIGNATION", obj.Designation},
                                                   {dbconn.ParamSyntax + "BUILDING", obj.Building},
                                                   {dbconn.ParamSyntax + "OFFICEPHONE", obj.OfficePhone},
                                                   {dbconn.ParamSyntax + "OFFICEEXT", obj.OfficeExt},
                                                   {dbconn.ParamSyntax + "ISDEFAULT", obj.IS_IRAS_ADDRESS},
                                                   {dbconn.ParamSyntax + "OFFICEMAIL", obj.OfficeMail},
                                                   {dbconn.ParamSyntax + "OFFICEFAX", obj.OfficeFax}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Overwrites every column that InsertNewAddress writes, on the rows whose ADDRESSID equals
        /// obj.ID. That includes EMP_NO, AddressType and COMPANYCODE, so one update can move a row
        /// to another employee, type or company.
        /// </summary>
        public void UpdateNewAddress(Address obj, DbConnect dbconn)
        {
            string sqlstr = @"UPDATE Addresses
 SET [SpouseName] = @SpouseName,
 [EMP_NO] = @EMP_NO,
 [Country] = @Country,
 [Address1] = @Address1,
 [Address2] = @Address2,
 [Address3] = @Address3,
 [City] = @City,
 [Postal] = @Postal,
 [EmergencyContact] = @EmergencyContact,
 [ContactRelationship] = @ContactRelationship,
 [AddressType] = @AddressType,
 [PhoneNumber] = @PhoneNumber,
 [MobileNumber] = @MobileNumber,
 [FaxNumber] = @FaxNumber,
 [Email] = @Email,
 [BlockNo] = @BlockNo,
 [HomeNo] = @HomeNo,
 [StreetName] = @StreetName,
 [Level] = @Level,
 [Unit] = @Unit,
 [COMPANYCODE] = @COMPANYCODE,
 [DESIGNATION] = @DESIGNATION,
 [BUILDING] = @BUILDING,
 [OFFICEPHONE] = @OFFICEPHONE,
 [OFFICEEXT] = @OFFICEEXT,
 [ISDEFAULT] = @ISDEFAULT,
 [OFFICEMAIL] = @OFFICEMAIL,
 [OFFICEFAX] = @OFFICEFAX
 WHERE ADDRESSID = @ID";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // The WHERE placeholder is @ID rather than @ADDRESSID, so the last entry uses the key
            // "ID". The other keys match InsertNewAddress.
            param = new Dictionary<string, object>{
                                                   {dbconn.ParamSyntax + "SpouseName", obj.SpouseName},
                                                   {dbconn.ParamSyntax + "EMP_NO", obj.Emp_no},
                                                   {dbconn.ParamSyntax + "Country", obj.Country.Name},
                                                   {dbconn.ParamSyntax + "Address1", obj.Address1},
                                                   {dbconn.ParamSyntax + "Address2", obj.Address2},
                                                   {dbconn.ParamSyntax + "Address3", obj.Address3},
                                                   {dbconn.ParamSyntax + "City", obj.State},
                                                   {dbconn.ParamSyntax + "Postal", obj.Postal},
                                                   {dbconn.ParamSyntax + "EmergencyContact", obj.EmergencyContact},
                                                   {dbconn.ParamSyntax + "ContactRelationship", obj.ContactRelationship},
                                                   {dbconn.ParamSyntax + "AddressType", obj.Type},
                                                   {dbconn.ParamSyntax + "PhoneNumber", obj.PhoneNumber},
                                                   {dbconn.ParamSyntax + "MobileNumber", obj.MobileNumber},
                                                   {dbconn.ParamSyntax + "FaxNumber", obj.FaxNumber},
                                                   {dbconn.ParamSyntax + "Email", obj.Email},
                                                   {dbconn.ParamSyntax + "BlockNo", obj.BlockNo},
                                                   {dbconn.ParamSyntax + "HomeNo", obj.HomeNo},
                                                   {dbconn.ParamSyntax + "StreetName", obj.StreetName},
                                                   {dbconn.ParamSyntax + "Level", obj.Level},
                                                   {dbconn.ParamSyntax + "Unit", obj.Unit},
                                                   {dbconn.ParamSyntax + "COMPANYCODE", obj.Company.Code},
                                                   {dbconn.ParamSyntax + "DESIGNATION", obj.Designation},
                                                   {dbconn.ParamSyntax + "BUILDING", obj.Building},
                                                   {dbconn.ParamSyntax + "OFFICEPHONE", obj.OfficePhone},
                                                   {dbconn.ParamSyntax + "OFFICEEXT", obj.OfficeExt},
                                                   {dbconn.ParamSyntax + "ISDEFAULT", obj.IS_IRAS_ADDRESS},
                                                   {dbconn.ParamSyntax + "OFFICEMAIL", obj.OfficeMail},
                                                   {dbconn.ParamSyntax + "OFFICEFAX", obj.OfficeFax},
                                                   {dbconn.ParamSyntax + "ID", obj.ID}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Returns all address rows of employee obj.No, of every type, each joined to the EMPLOYEE
        /// row. It uses an explicit column list that includes IS_EPF_OLD and ADDRESSID.
        /// </summary>
        public DataTable LoadAddressByEmpNo(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Columns are listed without table prefixes, so each name must exist in only one of
            // the two tables, or SQL Server rejects the query as ambiguous. EMP_NO itself is not
            // selected.
            string sqlCmd = @"SELECT IS_EPF_OLD,ADDRESSID,SPOUSENAME,COUNTRY,ADDRESS1,ADDRESS2,ADDRESS3,CITY,POSTAL,EMERGENCYCONTACT,CONTACTRELATIONSHIP,ADDRESSTYPE,
 PHONENUMBER,MOBILENUMBER,PAGERNUMBER,FAXNUMBER,EMAIL,BLOCKNO,HOMENO,STREETNAME,[LEVEL],UNIT,DESIGNATION,BUILDING,OFFICEPHONE, 
 OFFICEEXT,ISDEFAULT,PHONE_CODE,OFFICEMAIL,OFFICEFAX FROM Addresses,EMPLOYEE WHERE 
 EMPLOYEE.EMP_NO = Addresses.EMP_NO AND Addresses.EMP_NO=@EMP_NO";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "EMP_NO", obj.No}
                                                   };
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the rows whose ADDRESSID equals obj.ID without joining EMPLOYEE, so rows that
        /// have no EMP_NO are returned too.
        /// </summary>
        public DataTable LoadAddressByID(Address obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Unlike LoadAddressByEmpNo, this column list omits ADDRESSID and IS_EPF_OLD, so
            // callers must keep the ID they passed in.
            string sqlCmd = @"SELECT SPOUSENAME,COUNTRY,ADDRESS1,ADDRESS2,ADDRESS3,CITY,POSTAL,EMERGENCYCONTACT,CONTACTRELATIONSHIP,ADDRESSTYPE,
 PHONENUMBER,MOBILENUMBER,PAGERNUMBER,FAXNUMBER,EMAIL,BLOCKNO,HOMENO,STREETNAME,[LEVEL],UNIT,DESIGNATION,BUILDING,OFFICEPHONE, 
 OFFICEEXT,ISDEFAULT,PHONE_CODE,OFFICEMAIL,OFFICEFAX FROM Addresses WHERE 
 ADDRESSID=@ADDRESSID ";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "ADDRESSID", obj.ID}
                                                   };
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        public DataTable GetAddress(DbConnect dbconn, Dictionary<string, object> param, string tableName)
        {
            // Each text column is trimmed and NULL becomes '', and EmergencyContact is also
            // upper-cased. DISTINCT then merges rows that become equal after this cleaning, so 'X
            // ' and 'X' count as one. DesignationDesc looks up CODE rows of CATEGORY 'OCU'
            // matching DESIGNATION. That subquery must match at most one row, or SQL Server raises
            // an error, and it yields NULL when nothing matches.
            string tempSQL = @"SET NOCOUNT ON;

SELECT DISTINCT
    ISNULL(RTRIM(Address1), '') AS Address1, ISNULL(RTRIM(Address2), '') AS Address2, ISNULL(RTRIM(Address3), '') AS Address3, ISNULL(RTRIM(Postal), '') AS Postal,
    ISNULL(UPPER(RTRIM(EmergencyContact)), '') AS EmergencyContact, ISNULL(RTRIM(DESIGNATION), '') AS DESIGNATION, ISNULL(RTRIM(PhoneNumber), '') AS PhoneNumber,
    ISNULL(RTRIM(Email), '') AS Email, ISNULL(RTRIM(FaxNumber), '') AS FaxNumber, ISNULL(RTRIM(LTRIM(OFFICEPHONE)), '') AS OFFICEPHONE,
    ISNULL(RTRIM(LTRIM(COMPANYCODE)), '') AS COMPANYCODE, ISNULL(RTRIM(PagerNumber), '') AS PagerNumber,
    (SELECT RTRIM([DESC]) FROM dbo.CODE WHERE dbo.Addresses.DESIGNATION = dbo.CODE.CODE AND dbo.Addresses.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE)) AND CATEGORY = 'OCU') AS DesignationDesc
FROM
    dbo.Addresses
WHERE
    AddressType='C' AND
    COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE));

SET NOCOUNT OFF;";
            // The table is created already carrying tableName, so the result reaches the caller
            // under that name.
            DataTable dtTemp = new DataTable(tableName);
            // Passes false where the other methods pass dbconn.dbTrans. No ErrMsg check follows,
            // so the caller gets whatever FillTable left in dtTemp.
            dbconn.FillTable(tempSQL, false, ref dtTemp, param);
            return dtTemp;
        }

        /// <summary>
        /// Rewrites the rows whose ADDRESSID equals obj.ID using values from an ADDRESS_OBJ. Only
        /// the ID chooses the row; EMP_NO and AddressType are neither matched nor changed here.
        /// </summary>
        public void UpdateNewAddressByEmpNoAndAddressType(ADDRESS_OBJ obj, DbConnect dbconn)
        {
            // Seventeen columns are set, fewer than in UpdateNewAddress. Columns left out of this
            // list keep their stored values.
            string sqlstr = @"UPDATE Addresses
 SET [SpouseName] = @SpouseName,
 [Country] = @Country,
 [Address1] = @Address1,
 [Address2] = @Address2,
 [Address3] = @Address3,
 [City] = @City,
 [Postal] = @Postal,
 [EmergencyContact] = @EmergencyContact,
 [ContactRelationship] = @ContactRelationship,
 [PhoneNumber] = @PhoneNumber,
 [MobileNumber] = @MobileNumber,
 [FaxNumber] = @FaxNumber,
 [Email] = @Email,
 [COMPANYCODE] = @COMPANYCODE,
 [OFFICEPHONE] = @OFFICEPHONE,
 [OFFICEEXT] = @OFFICEEXT,
 [ISDEFAULT] = @ISDEFAULT
 WHERE ADDRESSID=@ID";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // Property names differ from the column names: EmergencyContact takes PERSON_NAME,
            // ContactRelationship takes RELATIONSHIP, PhoneNumber takes HOMENO, MobileNumber takes
            // MOBILENO, City takes STATE and COMPANYCODE takes COMPANY.
            param = new Dictionary<string, object>{
                                                   {dbconn.ParamSyntax + "SpouseName", obj.SPOUSE_NAME},
                                                   {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                                                   {dbconn.ParamSyntax + "Country", obj.COUNTRY},
                                                   {dbconn.ParamSyntax + "Address1", obj.ADDRESS1},
                                                   {dbconn.ParamSyntax + "Address2", obj.ADDRESS2},
                                                   {dbconn.ParamSyntax + "Address3", obj.ADDRESS3},
                                                   {dbconn.ParamSyntax + "City", obj.STATE},
                                                   {dbconn.ParamSyntax + "Postal", obj.POSTAL},
                                                   {dbconn.ParamSyntax + "EmergencyContact", obj.PERSON_NAME},
                                                   {dbconn.ParamSyntax + "ContactRelationship", obj.RELATIONSHIP},
                                                   {dbconn.ParamSyntax + "AddressType", obj.ADDRESSTYPE},
                                                   {dbconn.ParamSyntax + "PhoneNumber", obj.HOMENO},
                                                   {dbconn.ParamSyntax + "MobileNumber", obj.MOBILENO},
                                                   {dbconn.ParamSyntax + "FaxNumber", obj.FAXNUMBER},
                                                   {dbconn.ParamSyntax + "Email", obj.EMAIL},
                                                   {dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANY},
                                                   {dbconn.ParamSyntax + "OFFICEEXT", obj.OFFICEEX},
                                                   {dbconn.ParamSyntax + "ISDEFAULT", obj.ISDEFAULT},
                                                   {dbconn.ParamSyntax + "OFFICEFAX", obj.OFFICEEX},
                                                   {dbconn.ParamSyntax + "OFFICEPHONE", obj.OFFICEPHONE},                                                   
                                                   {dbconn.ParamSyntax + "ID", obj.ID}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Inserts an address row from an ADDRESS_OBJ with employee, type, company and contact
        /// columns. Structured fields such as BlockNo, Level and Unit are not written and are left
        /// to the table's defaults.
        /// </summary>
        public void InsertNewAddressFromImportEmployee(ADDRESS_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = @"INSERT INTO Addresses
 ([SpouseName] 
 ,[EMP_NO] 
 ,[Country] 
 ,[Address1] 
 ,[Address2] 
 ,[Address3] 
 ,[City] 
 ,[Postal] 
 ,[EmergencyContact] 
 ,[ContactRelationship] 
 ,[AddressType] 
 ,[PhoneNumber] 
 ,[MobileNumber] 
 ,[FaxNumber] 
 ,[Email] 
 ,[COMPANYCODE] 
 ,[OFFICEPHONE] 
 ,[OFFICEEXT] 
 ,[ISDEFAULT] 
 ,[OFFICEFAX]) 
 VALUES 
 (@SpouseName, 
 @EMP_NO, 
 @Country, 
 @Address1, 
 @Address2, 
 @Address3, 
 @City,  
 @Postal, 
 @EmergencyContact, 
 @ContactRelationship, 
 @AddressType, 
 @PhoneNumber, 
 @MobileNumber, 
 @FaxNumber, 
 @Email, 
 @COMPANYCODE, 
 @OFFICEPHONE, 
 @OFFICEEXT, 
 @ISDEFAULT, 
 @OFFICEFAX) ";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // PhoneNumber takes PHONENUMBER here. The other mappings are EmergencyContact from
            // PERSON_NAME, ContactRelationship from RELATIONSHIP, MobileNumber from MOBILENO, City
            // from STATE and COMPANYCODE from COMPANY.
            param = new Dictionary<string, object>{
                                                   {dbconn.ParamSyntax + "SpouseName", obj.SPOUSE_NAME},
                                                   {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                                                   {dbconn.ParamSyntax + "Country", obj.COUNTRY},
                                                   {dbconn.ParamSyntax + "Address1", obj.ADDRESS1},
                                                   {dbconn.ParamSyntax + "Address2", obj.ADDRESS2},
                                                   {dbconn.ParamSyntax + "Address3", obj.ADDRESS3},
                                                   {dbconn.ParamSyntax + "City", obj.STATE},
                                                   {dbconn.ParamSyntax + "Postal", obj.POSTAL},
                                                   {dbconn.ParamSyntax + "EmergencyContact", obj.PERSON_NAME},
                                                   {dbconn.ParamSyntax + "ContactRelationship", obj.RELATIONSHIP},
                                                   {dbconn.ParamSyntax + "AddressType", obj.ADDRESSTYPE},
                                                   {dbconn.ParamSyntax + "PhoneNumber", obj.PHONENUMBER},
                                                   {dbconn.ParamSyntax + "MobileNumber", obj.MOBILENO},
                                                   {dbconn.ParamSyntax + "FaxNumber", obj.FAXNUMBER},
                                                   {dbconn.ParamSyntax + "Email", obj.EMAIL},
                                                   {dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANY},
                                                   {dbconn.ParamSyntax + "OFFICEPHONE", obj.OFFICEPHONE},
                                                   {dbconn.ParamSyntax + "OFFICEEXT", obj.OFFICEEX},
                                                   {dbconn.ParamSyntax + "ISDEFAULT", obj.ISDEFAULT},
                                                   {dbconn.ParamSyntax + "OFFICEFAX", obj.OFFICEEX}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Deletes only the employee's rows whose AddressType is '1'. That type is fixed in the
        /// text, and no type argument is taken.
        /// </summary>
        public void DeleteNewAddressByEmpNoAndAddressType(String EmpNo, DbConnect dbconn)
        {
            string sqlstr = @"DELETE Addresses
 WHERE EMP_NO=@EMP_NO AND ADDRESSTYPE='1'";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // The single entry binds EMP_NO. The '1' literal needs no key because it is not a
            // placeholder.
            param = new Dictionary<string, object>{
                                                   {dbconn.ParamSyntax + "EMP_NO", EmpNo}
                       };
            try
            {
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Returns ADDRESSID and COUNTRY for each of the employee's rows of the given type. Zero
        /// rows means none exist, and more than one means several rows share that employee and
        /// type.
        /// </summary>
        public DataTable GetIDByEmpNoAndAddressType(String EmpNo, string AddressType, DbConnect dbconn)
        {
            DataTable dtab = new DataTable();
            string sqlCmd = @"SELECT ADDRESSID,COUNTRY FROM Addresses WHERE 
 EMP_NO=@EMP_NO AND ADDRESSTYPE=@ADDRESSTYPE ";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "EMP_NO", EmpNo},
                                                    {dbconn.ParamSyntax + "ADDRESSTYPE", AddressType}
                                                   };
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, ref dtab, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                param = null;
            }
            // The table comes back empty rather than null when no row matches and ErrMsg stays
            // blank.
            return dtab;
        }
    }
}
