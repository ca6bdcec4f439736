/*
 * Reads and writes employee rows for payroll: one range query over pay-period data, a set of
 * UPDATE statements that each write one group of EMPLOYEE columns for a single employee number,
 * and two lookups. Every method follows the same steps. It builds SQL with "@" placeholders and
 * swaps each "@" for dbconn.ParamSyntax. It then fills the shared param dictionary with keys that
 * carry the same prefix and runs the statement through dbconn under dbconn.dbTrans. Finally it
 * turns any non-blank dbconn.ErrMsg into an Exception. The update methods clear param in a finally
 * block, so no values stay in it after a call.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using Lorrerex.DbUtil;
namespace Lorrerex.eSolution.ePayroll.DAL

{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Returns one row per EMPLOYEE/EMPSERV pair for the period, limited to employee numbers
        /// from emplst[0] through emplst[1] inclusive and to SEX = 'M', ordered by EMP_NO. Because
        /// this is an inner join, an employee with two EMPSERV rows for the period appears twice,
        /// and one with none does not appear at all. The emplst list must hold at least two
        /// entries, or the List indexer throws before any SQL runs.
        /// </summary>
        public DataTable GetNSPEmployee(Period period, List<Employee> emplst, DbConnect dbconn)
        {
            // Each correlated subquery yields one value per employee. OCCUPATION_CODE is the first
            // CODE description under category 'OCU'. NEW_SALARY sums AMT_EE over BASIC rows of
            // P_HTRX for the period, so rows of 1000 and 500 give 1500, and COALESCE gives 0 when
            // there are none. HOURLY_RATE and DAILY_RATE take the MAX of the non-null BASIC rates
            // and are NULL when no such row exists. COMPANYNAME falls back to the raw COMPANYCODE
            // when COMPANIES has no match.
            string sql = "SELECT EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, " +
                        "       (SELECT TOP 1 CODE.[DESC] FROM CODE WHERE CODE=EMPLOYEE.OCCUPATION_CODE AND CATEGORY='OCU') OCCUPATION_CODE, EMPLOYEE.NEW_IC, " +
                        "       EMPLOYEE.HIRED_DATE, EMPLOYEE.DAY_WORK_PERWEEK, EMPLOYEE.PAY_TYPE, EMPLOYEE.PAY_GROUP, " +
                        "       EMPLOYEE.TERMINATION_DATE, EMPLOYEE.LAST_PAYMENT_DATE, EMPLOYEE.TOTAL_SERVAMT, " +
                        "       EMPLOYEE.SERVICE_CODE, (SELECT COALESCE(SUM(AMT_EE), 0) FROM P_HTRX WHERE EMPCODE=EMPLOYEE.EMP_NO " +
                        "       AND PERIOD=@Period AND AMT_EE IS NOT NULL AND PAYCODE='BASIC') NEW_SALARY, " +
                        "       (SELECT MAX(HOURLYRATE) FROM P_HTRX WHERE EMPCODE=EMPLOYEE.EMP_NO " +
                        "       AND PERIOD=@Period AND HOURLYRATE IS NOT NULL AND PAYCODE='BASIC') HOURLY_RATE, " +
                        "       (SELECT MAX(DAILYRATE) FROM P_HTRX WHERE EMPCODE=EMPLOYEE.EMP_NO " +
                        "       AND PERIOD=@Period AND DAILYRATE IS NOT NULL AND PAYCODE='BASIC') DAILY_RATE, (CASE WHEN ((SELECT TOP 1 C.COMPANYNAME FROM COMPANIES C WHERE C.COMPANYCODE=EMPLOYEE.COMPANYCODE) IS NOT NULL) THEN (SELECT TOP 1 C.COMPANYNAME FROM COMPANIES C WHERE C.COMPANYCODE=EMPLOYEE.COMPANYCODE) ELSE EMPLOYEE.COMPANYCODE END) COMPANYNAME FROM EMPLOYEE, EMPSERV " +
                        "WHERE EMPLOYEE.EMP_NO = EMPSERV.EMP_NO AND EMPLOYEE.EMP_NO >= @FromEmp AND EMPLOYEE.EMP_NO <= @ToEmp " +
                        "AND EMPLOYEE.SEX = 'M' AND PERIOD=@Period ORDER BY EMPLOYEE.EMP_NO";
            // String.Replace swaps every "@" in the text, not only placeholders. If ParamSyntax
            // were ":", "@Period" would become ":Period" and match the dictionary key built below.
            // A literal "@" added to this SQL would be rewritten as well.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // The keys are built with the same ParamSyntax prefix used in the rewritten SQL, so
            // each placeholder finds its value. Period and both range bounds are passed through
            // their Value members.
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "Period", period.Value },
            { dbconn.ParamSyntax + "FromEmp", emplst[0].Value },
            { dbconn.ParamSyntax + "ToEmp", emplst[1].Value }};

            DataTable dt = new DataTable();
            // Passing dbconn.dbTrans makes the read join whatever transaction the connection
            // currently holds, so it can see uncommitted changes made earlier in that transaction.
            dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
            // Failures are detected by reading dbconn.ErrMsg after the call. Text made only of
            // whitespace is trimmed to empty and treated as success.
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return dt;
        }


        /// <summary>
        /// Writes the home address, postal code, email and phone columns from obj.Address to the
        /// row matching obj.No. The result of ExecuteNonQuery is not read, so an employee number
        /// with no row completes without error.
        /// </summary>
        public void UpdateLocalAddress(Employee obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET    [ADDR1] = @ADDR1,\r\n [ADDR2] = @ADDR2,\r\n [ADDR3] = @ADDR3,\r\n [TEL_NO_HOME] = @TEL_NO_HOME,\r\n [POSTAL_CODE] = @POSTAL_CODE,\r\n [EMAIL_AC_NO] = @EMAIL_AC_NO,\r\n [MOBILE_PHONE] = @MOBILE_PHONE,\r\n [TEL_EXT] = @TEL_EXT\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {            
             { dbconn.ParamSyntax + "ADDR1",obj.Address.Address1 },
             { dbconn.ParamSyntax + "ADDR2",obj.Address.Address2 },
             { dbconn.ParamSyntax + "ADDR3",obj.Address.Address3 },
             { dbconn.ParamSyntax + "TEL_NO_HOME",obj.Address.HomeNo},
             { dbconn.ParamSyntax + "POSTAL_CODE",obj.Address.Postal },
             { dbconn.ParamSyntax + "EMAIL_AC_NO",obj.Address.Email},
             { dbconn.ParamSyntax + "MOBILE_PHONE",obj.Address.MobileNumber},
             { dbconn.ParamSyntax + "TEL_EXT",obj.Address.OfficeExt },
             { dbconn.ParamSyntax + "EMP_NO",obj.No } };

            // Any failure raised here, including the ErrMsg exception, propagates to the caller
            // after the finally block runs.
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e) 
            { 
               throw e; 
            }
            finally
            {
                // Runs on both success and failure, so the shared dictionary never keeps this
                // employee's values for the next call.
                param = null;
            }
        }

        /// <summary>
        /// Writes the three overseas address lines. It reads the same Address1 to Address3
        /// properties that UpdateLocalAddress uses, so the caller must load obj.Address with the
        /// overseas lines before calling.
        /// </summary>
        public void UpdateOverSeaAddress(Employee obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [ADDRO1] = @ADDRO1,\r\n      [ADDRO2] = @ADDRO2,\r\n      [ADDRO3] = @ADDRO3\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "ADDRO1",obj.Address.Address1 },
            { dbconn.ParamSyntax + "ADDRO2",obj.Address.Address2 },
            { dbconn.ParamSyntax + "ADDRO3",obj.Address.Address3 },
                 { dbconn.ParamSyntax + "EMP_NO",obj.No } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Writes all nine spouse columns from obj.Address, including SpouseName, for the row
        /// matching obj.No. Every column is overwritten, so a property left null is written as
        /// well.
        /// </summary>
        public void UpdateSpouseAddress(Employee obj, DbConnect dbconn)
        {

            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [SPOUSE_ADDRESS1] = @SPOUSE_ADDRESS1,\r\n      [SPOUSE_ADDRESS2] = @SPOUSE_ADDRESS2,\r\n      [SPOUSE_ADDRESS3] = @SPOUSE_ADDRESS3,\r\n      [SPOUSE_EMAIL] = @SPOUSE_EMAIL,\r\n      [SPOUSE_FAX] = @SPOUSE_FAX,\r\n      [SPOUSE_NAME] = @SPOUSE_NAME,\r\n      [SPOUSE_MPHONE] = @SPOUSE_MPHONE,\r\n      [SPOUSE_PHONE] = @SPOUSE_PHONE,\r\n      [SPOUSE_POSTAL] = @SPOUSE_POSTAL\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "SPOUSE_ADDRESS1",obj.Address.Address1 },
            { dbconn.ParamSyntax + "SPOUSE_ADDRESS2",obj.Address.Address2 },
            { dbconn.ParamSyntax + "SPOUSE_ADDRESS3",obj.Address.Address3 },
            { dbconn.ParamSyntax + "SPOUSE_EMAIL",obj.Address.Email },
            { dbconn.ParamSyntax + "SPOUSE_FAX",obj.Address.FaxNumber },
            { dbconn.ParamSyntax + "SPOUSE_NAME",obj.Address.SpouseName },
            { dbconn.ParamSyntax + "SPOUSE_MPHONE",obj.Address.MobileNumber },
            { dbconn.ParamSyntax + "SPOUSE_PHONE",obj.Address.PhoneNumber },
            { dbconn.ParamSyntax + "SPOUSE_POSTAL",obj.Address.Postal },
                 { dbconn.ParamSyntax + "EMP_NO",obj.No } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Writes the first emergency contact block. ContactRelationship goes to
        /// EMG_CONTACT_RELATION, and HomeNo supplies EMG_TEL.
        /// </summary>
        public void UpdateEmergency1(Employee obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [EMG_ADDRESS1] = @EMG_ADDRESS1,\r\n      [EMG_ADDRESS2] = @EMG_ADDRESS2,\r\n      [EMG_ADDRESS3] = @EMG_ADDRESS3,\r\n      [EMG_POSTAL] = @EMG_POSTAL,\r\n      [EMG_CONTACT_RELATION] = @EMG_CONTACT_RELATION,\r\n      [EMERGENCY_CONTACT] = @EMERGENCY_CONTACT,\r\n      [EMG_TEL] = @EMG_TEL\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "EMG_ADDRESS1",obj.Address.Address1 },
            { dbconn.ParamSyntax + "EMG_ADDRESS2",obj.Address.Address2 },
            { dbconn.ParamSyntax + "EMG_ADDRESS3",obj.Address.Address3 },
            { dbconn.ParamSyntax + "EMG_POSTAL",obj.Address.Postal },
            { dbconn.ParamSyntax + "EMG_CONTACT_RELATION",obj.Address.ContactRelationship },
            { dbconn.ParamSyntax + "EMERGENCY_CONTACT",obj.Address.EmergencyContact },
            { dbconn.ParamSyntax + "EMG_TEL",obj.Address.HomeNo },
                 { dbconn.ParamSyntax + "EMP_NO",obj.No } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Writes the second emergency contact block, which uses the EMG_ADDR2x and *2 columns.
        /// Here ContactRelationship is stored in EMG_ALIAS, not in a relation column, and HomeNo
        /// again supplies the telephone.
        /// </summary>
        public void UpdateEmergency2(Employee obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [EMG_ADDR21] = @EMG_ADDR21,\r\n      [EMG_ADDR22] = @EMG_ADDR22,\r\n      [EMG_ADDR23] = @EMG_ADDR23,\r\n      [EMG_POSTAL2] = @EMG_POSTAL2,\r\n      [EMG_ALIAS] = @EMG_ALIAS,\r\n      [EMERGENCY_CONTACT2] = @EMERGENCY_CONTACT2,\r\n      [EMG_TEL2] = @EMG_TEL2\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "EMG_ADDR21",obj.Address.Address1 },
            { dbconn.ParamSyntax + "EMG_ADDR22",obj.Address.Address2 },
            { dbconn.ParamSyntax + "EMG_ADDR23",obj.Address.Address3 },
            { dbconn.ParamSyntax + "EMG_POSTAL2",obj.Address.Postal },
            { dbconn.ParamSyntax + "EMG_ALIAS",obj.Address.ContactRelationship },
            { dbconn.ParamSyntax + "EMERGENCY_CONTACT2",obj.Address.EmergencyContact },
            { dbconn.ParamSyntax + "EMG_TEL2",obj.Address.HomeNo },
                 { dbconn.ParamSyntax + "EMP_NO",obj.No } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Variant keyed by Address.Emp_no instead of an Employee. Compared with
        /// UpdateLocalAddress, it does not touch EMAIL_AC_NO and adds TEL_NO from OfficePhone.
        /// TEL_NO_HOME comes from PhoneNumber rather than HomeNo, so the two variants read
        /// different properties for the same column.
        /// </summary>
        public void UpdateLocalAddressNew(Address obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET    [ADDR1] = @ADDR1,\r\n [ADDR2] = @ADDR2,\r\n [ADDR3] = @ADDR3,\r\n [TEL_NO_HOME] = @TEL_NO_HOME,\r\n [POSTAL_CODE] = @POSTAL_CODE,\r\n [MOBILE_PHONE] = @MOBILE_PHONE,\r\n [TEL_EXT] = @TEL_EXT,\r\n [TEL_NO] =@TEL_NO\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {            
             { dbconn.ParamSyntax + "ADDR1",obj.Address1 },
             { dbconn.ParamSyntax + "ADDR2",obj.Address2 },
             { dbconn.ParamSyntax + "ADDR3",obj.Address3 },
             { dbconn.ParamSyntax + "TEL_NO_HOME",obj.PhoneNumber},
             { dbconn.ParamSyntax + "POSTAL_CODE",obj.Postal },
             { dbconn.ParamSyntax + "MOBILE_PHONE",obj.MobileNumber},
             { dbconn.ParamSyntax + "TEL_EXT",obj.OfficeExt },
             { dbconn.ParamSyntax + "TEL_NO",obj.OfficePhone },
             { dbconn.ParamSyntax + "EMP_NO",obj.Emp_no } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Same columns as UpdateOverSeaAddress, with the employee number taken from obj.Emp_no.
        /// </summary>
        public void UpdateOverSeaAddressNew(Address obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [ADDRO1] = @ADDRO1,\r\n      [ADDRO2] = @ADDRO2,\r\n      [ADDRO3] = @ADDRO3\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "ADDRO1",obj.Address1 },
            { dbconn.ParamSyntax + "ADDRO2",obj.Address2 },
            { dbconn.ParamSyntax + "ADDRO3",obj.Address3 },
                 { dbconn.ParamSyntax + "EMP_NO",obj.Emp_no } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Same nine spouse columns as UpdateSpouseAddress, read directly from the Address object,
        /// keyed by obj.Emp_no.
        /// </summary>
        public void UpdateSpouseAddressNew(Address obj, DbConnect dbconn)
        {

            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [SPOUSE_ADDRESS1] = @SPOUSE_ADDRESS1,\r\n      [SPOUSE_ADDRESS2] = @SPOUSE_ADDRESS2,\r\n      [SPOUSE_ADDRESS3] = @SPOUSE_ADDRESS3,\r\n      [SPOUSE_EMAIL] = @SPOUSE_EMAIL,\r\n      [SPOUSE_FAX] = @SPOUSE_FAX,\r\n      [SPOUSE_NAME] = @SPOUSE_NAME,\r\n      [SPOUSE_MPHONE] = @SPOUSE_MPHONE,\r\n      [SPOUSE_PHONE] = @SPOUSE_PHONE,\r\n      [SPOUSE_POSTAL] = @SPOUSE_POSTAL\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "SPOUSE_ADDRESS1",obj.Address1 },
            { dbconn.ParamSyntax + "SPOUSE_ADDRESS2",obj.Address2 },
            { dbconn.ParamSyntax + "SPOUSE_ADDRESS3",obj.Address3 },
            { dbconn.ParamSyntax + "SPOUSE_EMAIL",obj.Email },
            { dbconn.ParamSyntax + "SPOUSE_FAX",obj.FaxNumber },
            { dbconn.ParamSyntax + "SPOUSE_NAME",obj.SpouseName },
            { dbconn.ParamSyntax + "SPOUSE_MPHONE",obj.MobileNumber },
            { dbconn.ParamSyntax + "SPOUSE_PHONE",obj.PhoneNumber },
            { dbconn.ParamSyntax + "SPOUSE_POSTAL",obj.Postal },
                 { dbconn.ParamSyntax + "EMP_NO",obj.Emp_no } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Same columns as UpdateEmergency1, except that EMG_TEL is taken from PhoneNumber rather
        /// than HomeNo.
        /// </summary>
        public void UpdateEmergency1New(Address obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [EMG_ADDRESS1] = @EMG_ADDRESS1,\r\n      [EMG_ADDRESS2] = @EMG_ADDRESS2,\r\n      [EMG_ADDRESS3] = @EMG_ADDRESS3,\r\n      [EMG_POSTAL] = @EMG_POSTAL,\r\n      [EMG_CONTACT_RELATION] = @EMG_CONTACT_RELATION,\r\n      [EMERGENCY_CONTACT] = @EMERGENCY_CONTACT,\r\n      [EMG_TEL] = @EMG_TEL\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "EMG_ADDRESS1",obj.Address1 },
            { dbconn.ParamSyntax + "EMG_ADDRESS2",obj.Address2 },
            { dbconn.ParamSyntax + "EMG_ADDRESS3",obj.Address3 },
            { dbconn.ParamSyntax + "EMG_POSTAL",obj.Postal },
            { dbconn.ParamSyntax + "EMG_CONTACT_RELATION",obj.ContactRelationship },
            { dbconn.ParamSyntax + "EMERGENCY_CONTACT",obj.EmergencyContact },
            { dbconn.ParamSyntax + "EMG_TEL",obj.PhoneNumber },
                 { dbconn.ParamSyntax + "EMP_NO",obj.Emp_no } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Same columns as UpdateEmergency2. ContactRelationship still feeds EMG_ALIAS, and
        /// PhoneNumber feeds EMG_TEL2.
        /// </summary>
        public void UpdateEmergency2New(Address obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [EMG_ADDR21] = @EMG_ADDR21,\r\n      [EMG_ADDR22] = @EMG_ADDR22,\r\n      [EMG_ADDR23] = @EMG_ADDR23,\r\n      [EMG_POSTAL2] = @EMG_POSTAL2,\r\n      [EMG_ALIAS] = @EMG_ALIAS,\r\n      [EMERGENCY_CONTACT2] = @EMERGENCY_CONTACT2,\r\n      [EMG_TEL2] = @EMG_TEL2\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "EMG_ADDR21",obj.Address1 },
            { dbconn.ParamSyntax + "EMG_ADDR22",obj.Address2 },
            { dbconn.ParamSyntax + "EMG_ADDR23",obj.Address3 },
            { dbconn.ParamSyntax + "EMG_POSTAL2",obj.Postal },
            { dbconn.ParamSyntax + "EMG_ALIAS",obj.ContactRelationship },
            { dbconn.ParamSyntax + "EMERGENCY_CONTACT2",obj.EmergencyContact },
            { dbconn.ParamSyntax + "EMG_TEL2",obj.PhoneNumber },
                 { dbconn.ParamSyntax + "EMP_NO",obj.Emp_no } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Updates only EMAIL_AC_NO. It is the way to change the email when the
        /// UpdateLocalAddressNew path is used, since that method leaves the column alone.
        /// </summary>
        public void UpdateEmailAddress(string EmpNo, string Email, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET\r\n [EMAIL_AC_NO] = @EMAIL_AC_NO\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {   
             { dbconn.ParamSyntax + "EMAIL_AC_NO",Email},     
             { dbconn.ParamSyntax + "EMP_NO",EmpNo } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Reads back in one row every column the address update methods write: local, overseas,
        /// spouse and both emergency blocks. The caller can refill each section from a single
        /// query. An unknown Emp_no gives a table with the columns but zero rows.
        /// </summary>
        public DataTable LoadAddressByEmpNo(Address obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql =
            "SELECT ADDR1,ADDR2,ADDR3,TEL_NO_HOME,POSTAL_CODE,EMAIL_AC_NO,MOBILE_PHONE,TEL_EXT, \r\n" +
            " ADDRO1,ADDRO2,ADDRO3, \r\n" +
            " SPOUSE_ADDRESS1,SPOUSE_ADDRESS2,SPOUSE_ADDRESS3,SPOUSE_EMAIL,SPOUSE_FAX,SPOUSE_NAME,SPOUSE_MPHONE,SPOUSE_PHONE,SPOUSE_POSTAL, \r\n" +
            " EMG_ADDRESS1,EMG_ADDRESS2,EMG_ADDRESS3,EMG_POSTAL,EMG_CONTACT_RELATION,EMERGENCY_CONTACT,EMG_TEL, \r\n" +
            " EMG_ADDR21,EMG_ADDR22,EMG_ADDR23,EMG_POSTAL2,EMG_ALIAS,EMERGENCY_CONTACT2,EMG_TEL2 \r\n" +
            " FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";

            // Building the dictionary before rewriting the SQL is harmless, because the keys
            // already carry ParamSyntax and do not depend on the replaced text.
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "EMP_NO",obj.Emp_no } };

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                // FillTable loads into the table created above, which is returned even when empty.
                // An error leaves through the throw instead of returning a partly filled table.
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Writes the bank columns, PARTICULARS and REFERENCE_NO from the first entry of obj.Bank
        /// only; any later entries are ignored. An empty Bank collection fails at the index before
        /// the statement runs.
        /// </summary>
        public void UpdateEmpBank(Employee obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [BANK_ID] = @BANK_ID,\r\n      [BANK_BRANCH_CODE] = @BANK_BRANCH_CODE,\r\n      [BANK_AC_NO] = @BANK_AC_NO,\r\n      [PARTICULARS] =@PARTICULARS,\r\n      [REFERENCE_NO]=@REFERENCE_NO\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "BANK_ID",obj.Bank[0].Bank_ID },
            { dbconn.ParamSyntax + "BANK_BRANCH_CODE",obj.Bank[0].Bank_Branch },
            { dbconn.ParamSyntax + "BANK_AC_NO",obj.Bank[0].Bank_Ac_No },
            { dbconn.ParamSyntax + "PARTICULARS",obj.Bank[0].Particular },
            { dbconn.ParamSyntax + "REFERENCE_NO",obj.Bank[0].Reference_no },
                 { dbconn.ParamSyntax + "EMP_NO",obj.No } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Writes only BANK_ID, BANK_BRANCH_CODE and BANK_AC_NO, so PARTICULARS and REFERENCE_NO
        /// keep their stored values. The employee number comes from the Bank's own Employee
        /// reference.
        /// </summary>
        public void UpdateEmpBankByBank(Bank obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [BANK_ID] = @BANK_ID,\r\n      [BANK_BRANCH_CODE] = @BANK_BRANCH_CODE,\r\n      [BANK_AC_NO] = @BANK_AC_NO\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "BANK_ID",obj.Bank_ID },
            { dbconn.ParamSyntax + "BANK_BRANCH_CODE",obj.Bank_Branch },
            { dbconn.ParamSyntax + "BANK_AC_NO",obj.Bank_Ac_No },
            { dbconn.ParamSyntax + "EMP_NO",obj.Employee.No } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Sets the single ER_BANK_CODE column for obj.EMP_NO and leaves every other employee
        /// column unchanged.
        /// </summary>
        public void UpdateEmployerBankByEmpNo(EmployerBankSetup obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE EMPLOYEE\r\n SET  [ER_BANK_CODE] = @ER_BANK_CODE\r\n WHERE  EMP_NO = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "ER_BANK_CODE",obj.ER_BANK_CODE },
            { dbconn.ParamSyntax + "EMP_NO",obj.EMP_NO } };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Returns ER_BANK_CODE and COMPANY_CODE for one employee. RTRIM strips trailing spaces in
        /// SQL, so a padded value such as 'ABC   ' reaches the caller as 'ABC' and compares equal
        /// to unpadded codes. No match gives an empty table.
        /// </summary>
        public DataTable GetEmployerBankCodeByEmpNo(EmployerBankSetup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = "SELECT RTRIM(ER_BANK_CODE)ER_BANK_CODE,RTRIM(COMPANY_CODE)COMPANY_CODE " +
            "FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";


            param = new Dictionary<string, object>() { 
            { dbconn.ParamSyntax + "EMP_NO",obj.EMP_NO } };

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Clears the shared dictionary even when the fill fails, matching the update
                // methods. The filled table is returned only after this cleanup.
                param = null;
            }

            return dt;
        }
    }
}
