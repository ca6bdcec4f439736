/*  Desc: Data Layer for Bonus table
 **/

using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;
using System.Data.Sql;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Data access for the BONUS_DUE table, plus a few queries on EMP_PROS, EMPLOYEE, P_HTRX,
    /// ALLOWNCE and BONU_MAP that the bonus process also uses. Every method follows the same steps:
    /// build the SQL text, swap each "@" for the connection's parameter prefix, run the SQL through
    /// the supplied DbConnect inside dbconn.dbTrans, and turn a non-empty dbconn.ErrMsg into an
    /// exception. The caller owns the connection and its transaction; this class only borrows them
    /// for each call.
    /// </summary>
    public class BonusDueDAL
    {
        /// <summary>
        /// Holds the parameter map for whichever method is running. Each method builds a new map
        /// before executing and sets this back to null in its finally block, so one instance shares
        /// this field across all of its calls.
        /// </summary>
        Dictionary<string, object> param = null;
        /// <summary>
        /// Table name for most statements here. The SQL strings below write BONUS_DUE out
        /// themselves, so changing this constant does not change any query.
        /// </summary>
        public const string tablename = "BONUS_DUE";
        public BonusDueDAL()
        {
        }

        /// <summary>
        /// Returns every row and column of BONUS_DUE without filtering or ordering. An empty table
        /// gives a DataTable with columns and no rows.
        /// </summary>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String strSQL = "Select\r\n" +
                "*\r\nFrom BONUS_DUE";
            try
            {

                // This overload takes no parameter map because the statement has no placeholders.
                // It runs inside whatever transaction dbconn.dbTrans refers to, so it can see rows
                // the caller has not yet committed.
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt);
                // DbConnect reports a failure through ErrMsg rather than throwing, so this check
                // is what turns a failed fill into an exception for the caller.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                // Clears the shared map even though this method never set it, which keeps the
                // field empty after every call.
                param = null;
            }

            return dt;
        }
        /// <summary>
        /// Adds one BONUS_DUE row from a BonusDue object; AUTOID is not in the column list, so the
        /// database assigns it. When the method returns normally the result is 0. A failure leaves
        /// as an exception, so the caller never receives the 1 set in the catch block.
        /// </summary>
        public int Insert(BonusDue obj, DbConnect dbconn)
        {

            Employee emp = new Employee();

            int a = 0;



            // Twelve columns, with one placeholder per column in the same order. The dictionary
            // below lists its keys in a different order, so values are matched to placeholders by
            // name rather than by position.
            String sqlInsert = "INSERT INTO BONUS_DUE\r\n" +
                 " ( EMP_NO, \r\n" +
                 "     WORK_PAID_PERIOD, \r\n" +
                 "     TOTAL_WAGE, \r\n" +
                 "     BONUS_DUE_AMT, \r\n" +
                 "     IS_PAYMENT, \r\n" +
                 "     BONUS_CODE, \r\n" +
                 "     PERIOD,\r\n" +
                 "     CYCLE,\r\n" +
                 "     NEXT_AWS_DATE,\r\n" +
                 "     AWS_DATE,\r\n" +
                 "     IS_CONFIRMED,\r\n" +
                 "     CAREERID \r\n" +
                 " ) \r\n" +
                 " VALUES  ( @EMP_NO, \r\n" +
                 "           @WORK_PAID_PERIOD, \r\n" +
                 "           @TOTAL_WAGE, \r\n" +
                 "           @BONUS_DUE_AMT, \r\n" +
                 "           @IS_PAYMENT, \r\n" +
                 "           @BONUS_CODE, \r\n" +
                 "           @PERIOD, \r\n" +
                 "           @CYCLE,\r\n" +
                 "           @NEXT_AWS_DATE, \r\n" +
                 "           @AWS_DATE,\r\n" +
                 "           @IS_CONFIRMED,\r\n" +
                 "           @CAREERID \r\n" +
                 "         ) ";

            // Swaps every "@" in the text for the provider's prefix. For example, with ":" as the
            // prefix, "@EMP_NO" becomes ":EMP_NO", which matches the dictionary key ParamSyntax +
            // "EMP_NO". Any literal "@" in the SQL would also be replaced, so the statement text
            // must contain "@" only in placeholders.
            sqlInsert = sqlInsert.Replace("@", dbconn.ParamSyntax);
            // One entry per placeholder. A key missing from this map, or spelled differently from
            // the placeholder, leaves that placeholder unbound.
            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "EMP_NO",obj.EMP_NO}, 
                                                    {dbconn.ParamSyntax + "WORK_PAID_PERIOD",obj.WORK_PAID_PERIOD},                                            
                                                    {dbconn.ParamSyntax + "TOTAL_WAGE",obj.TOTAL_WAGE},                                            
                                                    {dbconn.ParamSyntax + "BONUS_DUE_AMT",obj.BONUS_DUE_AMT},                                            
                                                    {dbconn.ParamSyntax + "IS_PAYMENT",obj.IS_PAYMENT},                                            
                                                    {dbconn.ParamSyntax + "PERIOD",obj.PERIOD},     
                                                    {dbconn.ParamSyntax + "CYCLE",obj.CYCLE},   
                                                    {dbconn.ParamSyntax + "BONUS_CODE",obj.BONUS_CODE},
                                                    {dbconn.ParamSyntax + "NEXT_AWS_DATE",obj.NEXT_AWS_DATE},
                                                    {dbconn.ParamSyntax + "AWS_DATE",obj.AWS_DATE},
                                                    {dbconn.ParamSyntax + "IS_CONFIRMED",obj.IS_CONFIRMED},                                                    
                                                    {dbconn.ParamSyntax + "CAREERID",obj.CAREERID}};

            try
            {
                // The row is written within dbconn.dbTrans, so it only persists if the caller
                // commits that transaction.
                dbconn.ExecuteNonQuery(sqlInsert, dbconn.dbTrans, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                // This value is overwritten by the rethrow on the next line and never reaches the
                // caller.
                a = 1;
                throw e;
            }
            finally
            {
                param = null;
            }
            return a;
        }

        /// <summary>
        /// Looks up one BONUS_DUE row by AUTOID and returns it with career details. It reaches the
        /// employee through EMP_PROS, joined on CAREERID, and then EMPLOYEE, joined on EMP_NO. A
        /// BONUS_DUE row with no matching EMP_PROS record returns zero rows.
        /// </summary>
        public DataTable LoadbyID(int ID, DbConnect dbconn)
        {

            // Each correlated subquery turns a code into "DESC [CODE]" in upper case, taken from
            // the CODE table for the given category. For example, a row with DESC "Full Time" and
            // code "FT" yields "FULL TIME [FT]". If no CODE row matches, that column is NULL.
            // SCHEME maps 'L' to LOCAL and 'F' to FOREIGNER; any other value becomes an empty
            // string.
            string sqlSelect = "SELECT E.GRADE,(SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.EMPLOYMENT_TYPE)+']') \r\n" +
                " FROM CODE WHERE CATEGORY = 'ETT' AND CODE = E.EMPLOYMENT_TYPE)EMPLOYMENT_TYPE,  \r\n" +
                " CASE WHEN E.SCHEME = 'L' THEN  'LOCAL'  \r\n" +
                "      WHEN E.SCHEME = 'F' THEN 'FOREIGNER' \r\n" +
                " ELSE ''  \r\n" +
                " END SCHEME,  \r\n" +
                " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.OCCUPATION)+']') FROM CODE WHERE CATEGORY = 'OCU' AND CODE = E.OCCUPATION)OCCUPATION,  \r\n" +
                " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.JOBGRADE)+']') FROM CODE WHERE CATEGORY = 'JOB' AND CODE = E.JOBGRADE)JOBGRADE,  \r\n" +
                " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(EMPLOYEE.EDUCATION_CODE)+']') FROM CODE WHERE CATEGORY = 'EDU' AND CODE = EMPLOYEE.EDUCATION_CODE)EDUCATION_CODE,  \r\n" +
                " EMPLOYEE.HIRED_DATE, E.INCRE_REVIEW_DATE,S.TOTAL_WAGE,S.BONUS_DUE_AMT,S.PERIOD,S.WORK_PAID_PERIOD  \r\n" +
                " FROM BONUS_DUE S,EMP_PROS E,EMPLOYEE\r\n" +
                " WHERE E.CAREERID = S.CAREERID  \r\n" +
                " AND E.EMP_NO = EMPLOYEE.EMP_NO  \r\n" +
                " AND S.AUTOID = @AUTOID";

            // The key name must match the placeholder after the prefix swap. The int ID is bound
            // as a parameter, not concatenated into the SQL.
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "AUTOID",ID}};
            DataTable dt = new DataTable();
            try
            {
                // This overload of FillTable takes the parameter map, unlike the one used in Load.
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Overwrites bonus code, amount, payment flag, period and cycle on the single row whose
        /// AUTOID matches. TOTAL_WAGE, WORK_PAID_PERIOD and the date columns are left unchanged. An
        /// unknown ID updates no rows and raises no error.
        /// </summary>
        public void UpdateBonusDueByID(int ID, string IsPayment, string BonusCode, decimal BonusAmt, string PERIOD, string CYCLE, DbConnect dbconn)
        {
            // The SQL placeholder is @BONUS_AMT, not @BONUS_DUE_AMT, so the dictionary key below
            // has to use that shorter name.
            String sqlUpdate = "\r\n" +
                               " UPDATE BONUS_DUE\r\n" +
                               " SET    [BONUS_CODE]=@BONUS_CODE,BONUS_DUE_AMT=@BONUS_AMT, IS_PAYMENT=@IS_PAYMENT, PERIOD=@PERIOD, CYCLE=@CYCLE WHERE AUTOID=@AUTOID";

            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{ 
                                                    {dbconn.ParamSyntax + "AUTOID",ID},
                                                    {dbconn.ParamSyntax + "BONUS_CODE",BonusCode},
                                                    {dbconn.ParamSyntax + "IS_PAYMENT",IsPayment}, 
                                                    {dbconn.ParamSyntax + "BONUS_AMT",BonusAmt},
                                                    {dbconn.ParamSyntax + "PERIOD",PERIOD},
                                                    {dbconn.ParamSyntax + "CYCLE",CYCLE}
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Writes the payment flag, the bonus amount, the total wage and the work-paid-period count
        /// from the object onto the row with obj.AUTOID. BONUS_CODE, PERIOD and CYCLE are
        /// untouched. This is the object-based overload of the int version below.
        /// </summary>
        public void UpdateIsPaymentByID(BonusDue obj, DbConnect dbconn)
        {
            // As in UpdateBonusDueByID, the amount placeholder is named BONUS_AMT and is filled
            // from obj.BONUS_DUE_AMT.
            String sqlUpdate = "\r\n" +
                               " UPDATE BONUS_DUE\r\n" +
                               " SET    [IS_PAYMENT]=@IS_PAYMENT,BONUS_DUE_AMT=@BONUS_AMT,TOTAL_WAGE=@TOTAL_WAGE,WORK_PAID_PERIOD=@WORK_PAID_PERIOD WHERE AUTOID=@AUTOID";

            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "AUTOID", obj.AUTOID },                     
                                                     {dbconn.ParamSyntax + "IS_PAYMENT",obj.IS_PAYMENT},
                                                     {dbconn.ParamSyntax + "BONUS_AMT",obj.BONUS_DUE_AMT},
                                                     {dbconn.ParamSyntax + "TOTAL_WAGE",obj.TOTAL_WAGE},
                                                     {dbconn.ParamSyntax + "WORK_PAID_PERIOD",obj.WORK_PAID_PERIOD}
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Sets IS_PAYMENT to the fixed value 'N' for one AUTOID and changes nothing else.
        /// </summary>
        public void UpdateIsPaymentByID(int ID, DbConnect dbconn)
        {
            // The flag value is a literal in the SQL, so AUTOID is the only parameter.
            String sqlUpdate = "\r\n" +
                               " UPDATE BONUS_DUE\r\n" +
                               " SET    [IS_PAYMENT]= 'N' WHERE AUTOID=@AUTOID";

            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "AUTOID", ID }};
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Moves an employee's bonus dates forward on EMP_PROS, not on BONUS_DUE, for the career
        /// record named by obj.CAREERID.
        /// </summary>
        public void UpdateCareerBonusDateByCareerID(BonusDue obj, DbConnect dbconn)
        {
            // In a SQL UPDATE, each right-hand side sees the row as it was before the statement.
            // LAST_AWS_DATE therefore receives the old AWS_DATE, while AWS_DATE takes the new
            // value. For example, with AWS_DATE 2022-07-01 and obj.AWS_DATE 2023-07-01, the result
            // is LAST_AWS_DATE 2022-07-01 and AWS_DATE 2023-07-01.
            String sqlUpdate = "\r\n" +
                               " UPDATE EMP_PROS\r\n" +
                               " SET    LAST_AWS_DATE=AWS_DATE, AWS_DATE=@AWS_DATE,NEXT_AWS_DATE=@NEXT_AWS_DATE WHERE CAREERID=@CAREERID";

            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "CAREERID",obj.CAREERID},
                                                     {dbconn.ParamSyntax + "AWS_DATE",obj.AWS_DATE},
                                                     {dbconn.ParamSyntax + "NEXT_AWS_DATE",obj.NEXT_AWS_DATE}
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Removes at most one BONUS_DUE row by AUTOID. The statement is the same as Delete further
        /// down. An unmatched ID deletes nothing and raises no error.
        /// </summary>
        public void DeleteByAutoID(int ID, DbConnect dbconn)
        {
            string sqlDELETE = "DELETE\r\n" +
                               "FROM BONUS_DUE\r\n" +
                               "WHERE\r\n" +
                               "[AUTOID] = @AUTOID ";
            sqlDELETE = sqlDELETE.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "AUTOID",ID}};
            try
            {
                dbconn.ExecuteNonQuery(sqlDELETE, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        //Load  BONUS_DUE based on filter PERIOD   
        public DataTable LoadBonusDueAmount(FilterBy filter, DbConnect dbconn, bool GetMTITE = false)
        {
            // Lists the BONUS_DUE rows for one period and cycle, joined to EMPLOYEE for name and
            // type. Employees with an empty EMP_NO are excluded. Filter fragments are appended in
            // order: XQuery and UQuery as given, then either the fixed M-TITE/MRRT test when
            // GetMTITE is true or an EMP_TYPE IN list built from filter.EmploymentType, then an
            // optional IS_PAYMENT list. An IsPayment of exactly "''" means no payment filter.
            // Otherwise the value is trimmed of spaces and outer quotes and escaped before going
            // into the list; for example, "'N'" is trimmed to N before escaping.
            string sqlSelect = "SELECT AUTOID,EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,EMPLOYEE.EMP_TYPE,(SELECT [DESC] FROM CODE WHERE CATEGORY = 'ETT' AND CODE = EMPLOYEE.EMP_TYPE)EMP_TYPE_DESC, WORK_PAID_PERIOD,TOTAL_WAGE,BONUS_DUE_AMT,IS_PAYMENT,BONUS_CODE,AWS_DATE,CYCLE,PERIOD,NEXT_AWS_DATE,CAREERID \r\n" +
                               " FROM BONUS_DUE B, EMPLOYEE \r\n" +
                               " WHERE B.PERIOD = @PERIOD \r\n" +
                               " AND B.CYCLE = @CYCLE \r\n" +
                               " AND EMPLOYEE.EMP_NO = B.EMP_NO \r\n" +
                               " AND EMPLOYEE.EMP_NO <> '' "
                               + filter.Query.XQuery 
                               + filter.Query.UQuery
                               + (GetMTITE ? " AND EMPLOYEE.OCCUPATION_CODE = 'M-TITE' AND EMPLOYEE.EMP_TYPE = 'MRRT'" :
                                            " AND EMPLOYEE.EMP_TYPE IN ('" + BonusDueAWSDAL.EscapeInList(filter.EmploymentType) + "')")
                               + "\r\n "
                               + (filter.IsPayment == "''" ? "" : " AND IS_PAYMENT IN ('" + BonusDueAWSDAL.EscapeInList(filter.IsPayment.Trim().Trim('\'')) + "')");


            // This replace runs after XQuery and UQuery have been appended, so any "@" in those
            // fragments is also rewritten to the prefix.
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            // Only period and cycle are bound. The employment type and payment values sit in the
            // SQL text as quoted lists.
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "PERIOD", filter.Period.Value }
                                                    ,{dbconn.ParamSyntax + "CYCLE",filter.Period.sCycle}};
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Same result as LoadBonusDueAmount, limited to one DEPARTMENT_CODE. Here the EMP_TYPE
        /// column holds the CODE description rather than the raw type code, and there is no
        /// EMP_TYPE_DESC column. Unless EmploymentType is exactly "HRRT", employees with
        /// OCCUPATION_CODE 'M-TITE' are excluded.
        /// </summary>
        public DataTable LoadBonusDueAmountByDepartment(FilterBy filter, DbConnect dbconn, bool GetMTITE = false)
        {
            // The CODE lookup for category ETT is aliased as EMP_TYPE. Callers reading EMP_TYPE
            // from this table therefore get a description, not a type code.
            string sqlSelect = "SELECT  AUTOID,EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,(SELECT [DESC] FROM CODE WHERE CATEGORY = 'ETT' AND CODE = EMPLOYEE.EMP_TYPE)EMP_TYPE, WORK_PAID_PERIOD,TOTAL_WAGE,BONUS_DUE_AMT,IS_PAYMENT,BONUS_CODE,AWS_DATE,CYCLE,PERIOD,NEXT_AWS_DATE,CAREERID \r\n" +
                               " FROM BONUS_DUE B, EMPLOYEE \r\n" +
                               " WHERE B.PERIOD = @PERIOD \r\n" +
                               " AND B.CYCLE = @CYCLE \r\n" +
                               " AND EMPLOYEE.EMP_NO = B.EMP_NO \r\n" +
                               " AND EMPLOYEE.DEPARTMENT_CODE =@DEPARTMENT_CODE \r\n" +
                               " AND EMPLOYEE.EMP_NO <> '' "
                               + filter.Query.XQuery
                               + filter.Query.UQuery
                               + (filter.EmploymentType != "HRRT" ? " AND EMPLOYEE.OCCUPATION_CODE <> 'M-TITE' " : "")
                               + (GetMTITE ? " AND EMPLOYEE.OCCUPATION_CODE = 'M-TITE' AND EMPLOYEE.EMP_TYPE = 'MRRT'" :
                                            "AND EMPLOYEE.EMP_TYPE IN ('" + BonusDueAWSDAL.EscapeInList(filter.EmploymentType) + "')")
                               + "\r\n "
                               + (filter.IsPayment == "''" ? "" : " AND IS_PAYMENT IN ('" + BonusDueAWSDAL.EscapeInList(filter.IsPayment.Trim().Trim('\'')) + "')");


            // As above, the "@" swap also affects the XQuery and UQuery text appended to the
            // statement.
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            // filter.Department is bound to @DEPARTMENT_CODE as given; this method has no "ALL"
            // shortcut, so the value must be an actual department code.
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "DEPARTMENT_CODE",filter.Department   },
                                                     { dbconn.ParamSyntax + "PERIOD",filter.Period.Value }, 
                                                     {dbconn.ParamSyntax + "CYCLE",filter.Period.sCycle}};
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Sets IS_PAYMENT on every BONUS_DUE row carrying this CAREERID, across all periods and
        /// cycles, not just one row.
        /// </summary>
        public void UpdateIsPaymentByCareerID(string IsPayment, int CareerID, DbConnect dbconn)
        {
            // Two placeholders; the dictionary below binds both of them by name.
            String sqlUpdate = "UPDATE BONUS_DUE SET IS_PAYMENT = @IS_PAYMENT WHERE CAREERID=@CAREERID";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "IS_PAYMENT",IsPayment}, 
                                                    {dbconn.ParamSyntax + "CAREERID",CareerID} };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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


        //Load report header
        public DataTable LoadBonusDueDetailByID(int ID, DbConnect dbconn)
        {
            // Returns one BONUS_DUE row with employee details for a report header. Unlike
            // LoadbyID, it joins EMPLOYEE directly on EMP_NO rather than through EMP_PROS, so it
            // reads the employee's current type, occupation, grade and department. It also adds
            // nationality and department descriptions in the same "DESC [CODE]" form. If the
            // AUTOID is missing, or its EMP_NO has no EMPLOYEE row, the result has no rows.
            string sqlSelect = "SELECT S.EMP_NO,S.PERIOD,S.AUTOID,S.BONUS_DUE_AMT,S.TOTAL_WAGE,S.WORK_PAID_PERIOD,S.AWS_DATE,E.CONFIRM_ON_DATE,IS_PAYMENT, \r\n" +
                               " E.GRADE,(SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.EMP_TYPE)+']') FROM CODE WHERE CATEGORY = 'ETT' AND CODE = E.EMP_TYPE)EMPLOYMENT_TYPE,  \r\n" +
                               " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.OCCUPATION_CODE)+']') FROM CODE WHERE CATEGORY = 'OCU' AND CODE = E.OCCUPATION_CODE)OCCUPATION,  \r\n" +
                               " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.JOB_GRADE_CODE)+']') FROM CODE WHERE CATEGORY = 'JOB' AND CODE = E.JOB_GRADE_CODE)JOBGRADE,  \r\n" +
                               " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.EDUCATION_CODE)+']') FROM CODE WHERE CATEGORY = 'EDU' AND CODE = E.EDUCATION_CODE)EDUCATION_CODE,  \r\n" +
                               " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.NATIONAL_CODE)+']') FROM CODE WHERE CATEGORY = 'NAT' AND CODE = E.NATIONAL_CODE)NATIONAL_CODE,  \r\n" +
                               " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.DEPARTMENT_CODE)+']') FROM CODE WHERE CATEGORY = 'DEP' AND CODE = E.DEPARTMENT_CODE)DEPARTMENT_CODE,  \r\n" +
                               " E.HIRED_DATE \r\n" +
                               " FROM BONUS_DUE S,EMPLOYEE E \r\n" +
                               " WHERE E.EMP_NO = S.EMP_NO  \r\n" +
                               " AND S.AUTOID = @AUTOID  ";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "AUTOID", ID } };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Deletes BONUS_DUE rows for one period and one payment flag, limited to employees of a
        /// type group and, optionally, one department. The group comes from obj.EmploymentType.
        /// "HR" selects HRRT, "MS" selects six types plus any employee with occupation M-TITE, and
        /// every other value, including null, selects HRIC.
        /// </summary>
        public void DeleteByPeriodAndIsPay(FilterBy obj, DbConnect dbconn)
        {
            string empMRTType = "";
            string empSEType = "";

            // empMRTType is placed between "('" and "')" in the SQL below. A single code such as
            // HRRT becomes ('HRRT').
            if (obj.EmploymentType == "HR")
            {
                empMRTType = "HRRT";
            }
            else if (obj.EmploymentType == "MS")
            {
                // The embedded "','" separators turn this string into a six-item list once it is
                // wrapped: ('MRRT','MRPE','MRPO','SAEE','SATM','SAGA').
                empMRTType = "MRRT','MRPE','MRPO','SAEE','SATM','SAGA";
            }
            else
            { empMRTType = "HRIC"; }

            string sqlDELETE = "";
            // The exact text "ALL" drops the department condition. Any other value is bound to
            // @DEPARTMENT_CODE and compared to EMPLOYEE.DEPARTMENT_CODE.
            if (obj.Department == "ALL")
            { sqlDELETE = "DELETE FROM BONUS_DUE WHERE EMP_NO IN \r\n" +
                                           " (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_TYPE IN ('" + empMRTType + "')) AND PERIOD = @PERIOD AND IS_PAYMENT =@IS_PAYMENT "; }
            else
            { sqlDELETE = "DELETE FROM BONUS_DUE WHERE EMP_NO IN \r\n" +
                                          " (SELECT EMP_NO FROM EMPLOYEE WHERE DEPARTMENT_CODE = @DEPARTMENT_CODE\r\n" +
                                          " AND EMP_TYPE IN ( '" + empMRTType + "')) AND PERIOD = @PERIOD AND IS_PAYMENT =@IS_PAYMENT "; }


            // For "MS", the statement chosen above is replaced. The employee subquery gains an OR
            // on OCCUPATION_CODE 'M-TITE', and the parentheses keep the department test applied to
            // both sides of that OR.
            if (obj.EmploymentType == "MS")
            {
                if (obj.Department == "ALL")
                {
                    sqlDELETE = "DELETE FROM BONUS_DUE WHERE EMP_NO IN \r\n" +
                                " (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_TYPE IN('" + empMRTType + "')  OR OCCUPATION_CODE ='M-TITE') AND PERIOD = @PERIOD AND IS_PAYMENT =@IS_PAYMENT ";


                }
                else
                {
                    sqlDELETE = "DELETE FROM BONUS_DUE WHERE EMP_NO IN \r\n" +
                          " (SELECT EMP_NO FROM EMPLOYEE WHERE DEPARTMENT_CODE = @DEPARTMENT_CODE\r\n" +
                          " AND (EMP_TYPE IN ('" + empMRTType + "')  OR OCCUPATION_CODE ='M-TITE')) AND PERIOD = @PERIOD AND IS_PAYMENT =@IS_PAYMENT ";
                }
            }

            // Must run after the final statement is chosen, so that whichever branch won has its
            // placeholders rewritten.
            sqlDELETE = sqlDELETE.Replace("@", dbconn.ParamSyntax);

            // IsPayment is bound as given, with no trimming of quotes as in the load methods, so
            // it must be the raw flag value stored in BONUS_DUE.
            param = new Dictionary<string, object>{ {dbconn.ParamSyntax + "PERIOD",obj.Period.Value},
                                                    {dbconn.ParamSyntax + "DEPARTMENT_CODE",obj.Department},
                                                    {dbconn.ParamSyntax + "EMP_TYPE",obj.EmploymentType},
                                                    {dbconn.ParamSyntax + "IS_PAYMENT",obj.IsPayment}

            };
            try
            {
                dbconn.ExecuteNonQuery(sqlDELETE, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Removes the BONUS_DUE row with this AUTOID. It issues the same statement as
        /// DeleteByAutoID.
        /// </summary>
        public void Delete(int ID, DbConnect dbconn)
        {
            string sqlDELETE = "DELETE\r\n" +
                               "FROM BONUS_DUE\r\n" +
                               "WHERE\r\n" +
                               "[AUTOID] = @AUTOID ";
            sqlDELETE = sqlDELETE.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "AUTOID",ID}
                                                    };
            try
            {
                dbconn.ExecuteNonQuery(sqlDELETE, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Marks an employee's BONUS_DUE rows for one period with IS_PAYMENT 'T' and records
        /// NEXT_BONUS_PERIOD. It matches on EMP_NO and PERIOD only, so rows for every cycle in that
        /// period are updated.
        /// </summary>
        public void UpdateBonusDueFromProcessTransfer(string Period, string NextBonusPeriod, string EmpNo, DbConnect dbconn)
        {
            // NEXT_BONUS_PERIOD is set by this statement, but Insert never writes that column.
            String sqlUpdate = "UPDATE BONUS_DUE SET IS_PAYMENT = 'T', NEXT_BONUS_PERIOD = @NEXT_BONUS_PERIOD WHERE EMP_NO=@EMP_NO AND PERIOD=@PERIOD";

            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "NEXT_BONUS_PERIOD",NextBonusPeriod}, 
                                                     {dbconn.ParamSyntax + "EMP_NO", EmpNo}, 
                                                     { dbconn.ParamSyntax + "PEriOD", Period} };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Finds employees with a bonus date falling in a period range. The inner query joins
        /// EMP_PROS to EMPLOYEE and keeps only career records whose LAST_PAYMENT_DATE is NULL or
        /// empty. TOP (1) WITH TIES, ordered by a ROW_NUMBER partitioned by EMP_NO, keeps every row
        /// numbered 1, which means one row per employee: the one with the highest CAREERID. The
        /// outer query filters on that row's NEXT_AWS_DATE, returned as NOW_AWS_DATE, and also
        /// returns NEXT_AWS_DATE one year later.
        /// </summary>
        public DataTable GetElegibleEmployeeForBonus(FilterBy filter, string OcuCode, DbConnect dbconn)
        {

            // NOW_AWS_DATE is the stored NEXT_AWS_DATE. The new NEXT_AWS_DATE column adds one year
            // to it; for example, 2024-03-15 gives 2025-03-15.
            string sqlSelect = "SELECT * FROM (SELECT TOP (1) WITH TIES T.CAREERID,EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,T.NEXT_AWS_DATE AS NOW_AWS_DATE,\r\n"
                               + " DATEADD(YEAR,1,NEXT_AWS_DATE)NEXT_AWS_DATE,T.EMPLOYMENT_TYPE,CONFIRM_ON_DATE,HIRED_DATE,TERMINATION_DATE,  \r\n"
                               + " T.OCCUPATION \r\n"
                               + " FROM EMP_PROS T,EMPLOYEE  \r\n"
                               + " WHERE  \r\n"
                               + " EMPLOYEE.EMP_NO = T.EMP_NO  \r\n"
                               + " AND (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '') \r\n"
                               + " AND EMPLOYEE.EMP_NO <> '' "
                               + filter.Query.XQuery
                               + filter.Query.UQuery ;

            // Maps the short filter code to EMPLOYMENT_TYPE values: HR to HRRT, IC to HRIC, ME to
            // four monthly types and SE to three types. Any other code adds no type condition, so
            // every type is returned.
            if (filter.EmploymentType == "HR")
                sqlSelect += "\r\n AND (T.EMPLOYMENT_TYPE = 'HRRT') ";
            else if (filter.EmploymentType == "IC")
                sqlSelect += "\r\n AND T.EMPLOYMENT_TYPE = 'HRIC' ";
            else if (filter.EmploymentType == "ME")
                sqlSelect += "\r\n AND T.EMPLOYMENT_TYPE IN ('MRRT','MRPE','MRPO','HRFM') ";
            else if (filter.EmploymentType == "SE")
                sqlSelect += "\r\n AND T.EMPLOYMENT_TYPE IN ('SAEE','SATM','SAGA') ";

            // When the flag is set, only employees whose CONFIRM_ON_DATE is before 31 December of
            // the filter period's year are kept. A NULL CONFIRM_ON_DATE fails the comparison and
            // drops the row.
            if (filter.UnconfirmedStaff)
                sqlSelect += "\r\n  AND EMPLOYEE.CONFIRM_ON_DATE < @CONFIRM_ON_DATE ";

            // "ALL" skips the department test. Other values are compared with EMP_PROS.DEPARTMENT,
            // not EMPLOYEE.DEPARTMENT_CODE.
            if (filter.Department != "ALL")
                sqlSelect += "\r\n AND T.DEPARTMENT = @DEPARTMENT  ";

            // CONVERT style 120 gives the date as "yyyy-mm-dd..." and style 101 as "mm/dd/yyyy",
            // so CHAR(4) and CHAR(2) take the year and month. For example, 2024-03-15 becomes
            // "2024" + "03" = "202403". This string is compared with FromPeriod and ToPeriod as
            // text, both ends inclusive, so those values must also be six-character yyyymm
            // strings.
            sqlSelect += "\r\n GROUP BY EMPLOYEE.EMP_NO,EMP_NAME,NEXT_AWS_DATE,T.AWS_DATE,T.EMPLOYMENT_TYPE,T.OCCUPATION,CAREERID,CONFIRM_ON_DATE,HIRED_DATE,TERMINATION_DATE ORDER BY   \r\n"
                         + "        ROW_NUMBER() OVER (  \r\n"
                         + "        PARTITION BY EMPLOYEE.EMP_NO  \r\n"
                         + " ORDER BY CAREERID DESC  \r\n"
                         + " )) A  \r\n"
                         + " WHERE  \r\n"
                         + " CONVERT(CHAR(4), NOW_AWS_DATE, 120) + CONVERT(CHAR(2), NOW_AWS_DATE, 101) >= @FROMPERIOD \r\n"
                         + " AND CONVERT(CHAR(4), NOW_AWS_DATE, 120) + CONVERT(CHAR(2), NOW_AWS_DATE, 101) <= @TOPERIOD "; 

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            // The CONFIRM_ON_DATE value is built on every call, even when UnconfirmedStaff is
            // false. It happens before the try block, so Period.Value must hold at least four
            // characters forming a year, or Substring or ToDateTime throws. For example, "202406"
            // yields the date 2024-12-31.
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "FROMPERIOD", filter.FromPeriod },                                                    
                                                     { dbconn.ParamSyntax + "TOPERIOD", filter.ToPeriod },                                             
                                                     { dbconn.ParamSyntax + "DEPARTMENT", filter.Department },
                                                     { dbconn.ParamSyntax + "OCCUPATION", OcuCode},
                                                     { dbconn.ParamSyntax + "CONFIRM_ON_DATE", Convert.ToDateTime(filter.Period.Value.Substring(0, 4).ToString() + "-12-31")} };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Same query as GetElegibleEmployeeForBonus except for the "HR" code. Here "HR" selects
        /// EMPLOYMENT_TYPE MRRT with T.OCCUPATION equal to OcuCode. The IC, ME and SE mappings, the
        /// confirmation and department filters, and the yyyymm range test are the same.
        /// </summary>
        public DataTable GetElegibleEmployeeForBonusMTITE(FilterBy filter, string OcuCode, DbConnect dbconn)
        {

            string sqlSelect = "SELECT * FROM (SELECT TOP (1) WITH TIES T.CAREERID,EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,T.NEXT_AWS_DATE AS NOW_AWS_DATE,\r\n"
                               + " DATEADD(YEAR,1,NEXT_AWS_DATE)NEXT_AWS_DATE,T.EMPLOYMENT_TYPE,CONFIRM_ON_DATE,HIRED_DATE,TERMINATION_DATE,  \r\n"
                               + " T.OCCUPATION \r\n"
                               + " FROM EMP_PROS T,EMPLOYEE  \r\n"
                               + " WHERE  \r\n"
                               + " EMPLOYEE.EMP_NO = T.EMP_NO  \r\n"
                               + " AND (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '') \r\n"
                               + " AND EMPLOYEE.EMP_NO <> '' "
                               + filter.Query.XQuery
                               + filter.Query.UQuery;

            // Only this branch references @OCCUPATION. For the other codes, OcuCode has no effect
            // on the result.
            if (filter.EmploymentType == "HR")
                sqlSelect += "\r\n AND T.EMPLOYMENT_TYPE ='MRRT' AND T.OCCUPATION = @OCCUPATION ";
            else if (filter.EmploymentType == "IC")
                sqlSelect += "\r\n AND T.EMPLOYMENT_TYPE = 'HRIC' ";
            else if (filter.EmploymentType == "ME")
                sqlSelect += "\r\n AND T.EMPLOYMENT_TYPE IN ('MRRT','MRPE','MRPO','HRFM') ";
            else if (filter.EmploymentType == "SE")
                sqlSelect += "\r\n AND T.EMPLOYMENT_TYPE IN ('SAEE','SATM','SAGA') ";

            if (filter.UnconfirmedStaff)
                sqlSelect += "\r\n  AND EMPLOYEE.CONFIRM_ON_DATE < @CONFIRM_ON_DATE ";

            if (filter.Department != "ALL")
                sqlSelect += "\r\n AND T.DEPARTMENT = @DEPARTMENT  ";

            sqlSelect += "\r\n GROUP BY EMPLOYEE.EMP_NO,EMP_NAME,NEXT_AWS_DATE,T.AWS_DATE,T.EMPLOYMENT_TYPE,T.OCCUPATION,CAREERID,CONFIRM_ON_DATE,HIRED_DATE,TERMINATION_DATE ORDER BY   \r\n"
                         + "        ROW_NUMBER() OVER (  \r\n"
                         + "        PARTITION BY EMPLOYEE.EMP_NO  \r\n"
                         + " ORDER BY CAREERID DESC  \r\n"
                         + " )) A  \r\n"
                         + " WHERE  \r\n"
                         + " CONVERT(CHAR(4), NOW_AWS_DATE, 120) + CONVERT(CHAR(2), NOW_AWS_DATE, 101) >= @FROMPERIOD \r\n"
                         + " AND CONVERT(CHAR(4), NOW_AWS_DATE, 120) + CONVERT(CHAR(2), NOW_AWS_DATE, 101) <= @TOPERIOD ";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "FROMPERIOD", filter.FromPeriod },                                                    
                                                     { dbconn.ParamSyntax + "TOPERIOD", filter.ToPeriod },                                             
                                                     { dbconn.ParamSyntax + "DEPARTMENT", filter.Department },
                                                     { dbconn.ParamSyntax + "OCCUPATION", OcuCode},
                                                     { dbconn.ParamSyntax + "CONFIRM_ON_DATE", Convert.ToDateTime(filter.Period.Value.Substring(0, 4).ToString() + "-12-31")}
                                                    };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns an employee's bonus-pay transactions from P_HTRX for cycles 'E' and 'M' and the
        /// listed pay codes, within FromPeriod..ToPeriod inclusive. Amounts are summed per period,
        /// employee and cycle. ID numbers each employee's groups from 1 in period order; within one
        /// period, cycle 'M' sorts before 'E' because cycle is ordered descending.
        /// </summary>
        public DataTable GetTransactionByEligibleHourlyRatedEmployee(FilterBy obj, DbConnect dbconn)
        {
            // IsBonusCode and EmpNo go into the SQL text as quoted IN lists after escaping. Only
            // the period bounds are bound as parameters.
            string sqlSelect = "\r\n "
                             + " SELECT ROW_NUMBER() OVER (PARTITION BY e.EMP_NO ORDER BY e.EMP_NO,p.PERIOD ASC,p.CYCLE DESC) ID,SUM(p.AMT_EE)AMT_EE, \r\n"
                             + " p.PERIOD,e.EMP_NO,p.CYCLE \r\n"
                             + " FROM dbo.P_HTRX p, EMPLOYEE e\r\n"
                             + " WHERE  p.CYCLE IN ('E','M') \r\n"
                             + " AND p.PAYCODE IN ('" + BonusDueAWSDAL.EscapeInList(obj.IsBonusCode) + "') \r\n"
                             + " AND p.PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \r\n"
                             + " AND p.EMPCODE = e.EMP_NO  \r\n"
                             + " AND e.EMP_NO = e.EMP_NO \r\n"
                             + " AND e.EMP_NO in ('" + BonusDueAWSDAL.EscapeInList(obj.EmpNo) + "') \r\n"
                             + " GROUP BY p.PERIOD,e.EMP_NO,p.CYCLE \r\n"
                             + " order by e.EMP_NO,ID  ";


            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            // Only FROMPERIOD and TOPERIOD appear in this statement; the other entries have no
            // matching placeholder.
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "PERIOD", obj.Period.Value },
                                                    { dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod  },
                                                    { dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod },
                                                    { dbconn.ParamSyntax + "NUMBEROFCYCLE", obj.NumberOfCycle },
                                                    { dbconn.ParamSyntax + "IS_PAYMENT", obj.IsPayment },
                                                    { dbconn.ParamSyntax + "CYCLE", obj.Period.sCycle} };




            DataTable dt = new DataTable();
            try
            {

                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns one row per employee: the total AMT_EE for the listed pay codes over
        /// FromPeriod..ToPeriod. WORK_PAID_PERIOD is COUNT(PERIOD), which counts transaction rows,
        /// not distinct periods. An employee with two qualifying rows in one period therefore
        /// scores 2 for that period. Employees with no matching rows are absent from the result.
        /// </summary>
        public DataTable GetTransactionByEligibleMonthlyRateEmployee(FilterBy obj, DbConnect dbconn)
        {
            // There is no cycle filter here, unlike the hourly query, so every cycle in the range
            // contributes.
            string sqlSelect = " SELECT SUM(AMT_EE) AMT_EE,EMPCODE EMP_NO,COUNT(PERIOD)WORK_PAID_PERIOD FROM P_HTRX \r\n"
                             + " WHERE EMPCODE IN ('" + BonusDueAWSDAL.EscapeInList(obj.EmpNo) + "') \r\n"
                             + " AND PAYCODE IN ('" + BonusDueAWSDAL.EscapeInList(obj.IsBonusCode) + "') \r\n"
                             + " AND PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \r\n"
                             + " GROUP BY EMPCODE";


            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {  {dbconn.ParamSyntax + "YEAR", obj.Period.Value.Substring(0, 4)},
                                                      {dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod  },
                                                      {dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod }};

            DataTable dt = new DataTable();
            try
            {

                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Builds the same AMT_EE, EMP_NO and WORK_PAID_PERIOD shape as
        /// GetTransactionByEligibleMonthlyRateEmployee, but computes it in C# from per-period rows.
        /// This lets it skip a leading 'M' cycle, ignore zero or negative amounts, and cap the
        /// count at 25 paid periods. Every fetched row, for whatever employees EmpNo lists, feeds
        /// one total that is written as a single row labelled with obj.EmpNo.
        /// </summary>
        public DataTable GetTransactionByEligibleMonthlyRateEmployeeDetails(FilterBy obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // WHERE 1=0 returns no rows but still gives the DataTable the three result columns.
            // The rows added after the loop depend on those column names.
            string sqlSelectForColumn = "SELECT TOP 1 SUM(AMT_EE) AMT_EE,EMPCODE EMP_NO,COUNT(PERIOD)WORK_PAID_PERIOD FROM P_HTRX WHERE 1=0 GROUP BY EMPCODE";
            // This first fill runs outside the try block. An error here leaves through the ErrMsg
            // check below without passing the finally that resets the shared parameter map, though
            // that map has not been set yet at this point.
            dbconn.FillTable(sqlSelectForColumn, dbconn.dbTrans, dt);

            if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            // Detail rows come one per period, employee and cycle, numbered per employee in period
            // order, with 'M' before 'E' in the same period. The loop below depends on this order
            // to know which rows come first.
            string sqlSelect = "\r\n "
                             + " SELECT ROW_NUMBER() OVER (PARTITION BY e.EMP_NO ORDER BY e.EMP_NO ,p.PERIOD ASC,p.CYCLE DESC) ID,SUM(p.AMT_EE)AMT_EE, \r\n"
                             + " p.PERIOD,e.EMP_NO,p.CYCLE \r\n"
                             + " FROM dbo.P_HTRX p, EMPLOYEE e\r\n"
                             + " WHERE  p.CYCLE IN ('E','M') \r\n"
                             + " AND p.PAYCODE IN ('" + BonusDueAWSDAL.EscapeInList(obj.IsBonusCode) + "') \r\n"
                             + " AND p.PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \r\n"
                             + " AND p.EMPCODE = e.EMP_NO  \r\n"
                             + " AND e.EMP_NO = e.EMP_NO \r\n"
                             + " AND e.EMP_NO in ('" + BonusDueAWSDAL.EscapeInList(obj.EmpNo) + "') \r\n"
                             + " GROUP BY p.PERIOD,e.EMP_NO,p.CYCLE \r\n"
                             + " order by e.EMP_NO,ID  ";


            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {                                                       
                                                    { dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod  },
                                                    { dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod }};


            
            DataTable dtDetail = new DataTable();
            try
            {

                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dtDetail, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }


                // With no detail rows, dt is returned with its columns but no rows, rather than a
                // row of zeros.
                if (dtDetail != null && dtDetail.Rows.Count > 0)
                {
                    // Counts every row visited, including skipped and zero-amount ones; it drives
                    // the cap of 25 rows examined.
                    int BonusCountN = 0;
                    // Counts only rows whose amount was added; this becomes WORK_PAID_PERIOD.
                    int BonusCount=0;
                    // Running total of counted amounts; it becomes AMT_EE.
                    double amtEE = 0;
                    for (int i = 0; i < dtDetail.Rows.Count;i++)
                    {
                        // Incremented before any skip test, so skipped rows still use up the
                        // 25-row budget.
                        BonusCountN++;
                        int Period = Convert.ToInt32(dtDetail.Rows[i]["PERIOD"]);
                        string Cycle = dtDetail.Rows[i]["CYCLE"].ToString();
                        double amt = Convert.ToDouble(dtDetail.Rows[i]["AMT_EE"]);

                        // Stops on the 26th row. At most the first 25 rows in query order are
                        // considered, whatever their amounts.
                        if (BonusCountN>25)
                        {
                            break; 
                        }

                        // The SQL already limits periods with BETWEEN; this repeats the upper
                        // bound as an integer comparison. ToPeriod must be numeric text, or
                        // Convert.ToInt32 throws.
                        if (Period > Convert.ToInt32(obj.ToPeriod))
                        {
                            continue;
                        }
                        // Skips the first period's row only when CycleDue is "M" and the row's
                        // cycle matches. For example, with FromPeriod 202301 and CycleDue "M", the
                        // row (202301, M, 100) is skipped while (202301, E, 50) is kept.
                        if (Period == Convert.ToInt32(obj.FromPeriod) && obj.CycleDue == Cycle && obj.CycleDue == "M")
                        {
                            continue;
                        }

                        // Caps counted rows at 25: the test runs while BonusCount is 0..24, so at
                        // most 25 increments happen.
                        if (BonusCount <= 24)
                        {
                             // Zero and negative amounts are neither added nor counted. For
                             // example, rows of 50, 0 and 80 give AMT_EE 130 with WORK_PAID_PERIOD
                             // 2.
                             if (amt > 0)
                            {
                                BonusCount++;
                                amtEE = amtEE + amt;
                            }
                        }
                       
                    }
                    DataRow dr = dt.NewRow();
                    dr["AMT_EE"] =  amtEE;
                    dr["WORK_PAID_PERIOD"] = BonusCount;
                    // EMP_NO is taken from the filter, not from the detail rows, so the label is
                    // exactly what the caller passed in.
                    dr["EMP_NO"] = obj.EmpNo; 
                    dt.Rows.Add(dr);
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
        /// Like GetTransactionByEligibleHourlyRatedEmployee, but each employee must also have a
        /// BONUS_DUE row for the filter's period and cycle with the given IS_PAYMENT. BONUS_DUE is
        /// used only as a filter; none of its columns are returned. Results are ordered by ID
        /// alone, so the first group of every employee comes before any employee's second group.
        /// </summary>
        public DataTable GetTransactionMultipleCycleHoulryRatedByEmpNo(FilterBy obj, DbConnect dbconn)
        {
            // This statement uses PERIOD, CYCLE and IS_PAYMENT in addition to the range bounds, so
            // more of the map's entries are bound here than in the hourly query.
            string sqlSelect = "\r\n "
                             + "     SELECT ROW_NUMBER() OVER (PARTITION BY e.EMP_NO ORDER BY e.EMP_NO,p.PERIOD ASC,p.CYCLE DESC) ID,SUM(p.AMT_EE)AMT_EE, \r\n"
                             + " p.PERIOD,e.EMP_NO,p.CYCLE \r\n"
                             + " FROM dbo.P_HTRX p, EMPLOYEE e, BONUS_DUE b \r\n"
                             + " WHERE  p.CYCLE IN ('E','M') \r\n"
                             + " AND p.PAYCODE IN ('" + BonusDueAWSDAL.EscapeInList(obj.IsBonusCode) + "') \r\n"
                             + " AND p.PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \r\n"
                             + " AND p.EMPCODE = e.EMP_NO  \r\n"
                             + " AND e.EMP_NO = b.EMP_NO \r\n"
                             + " AND e.EMP_NO = e.EMP_NO \r\n"
                             + " AND e.EMP_NO in ('" + BonusDueAWSDAL.EscapeInList(obj.EmpNo) + "') \r\n"
                             + " AND b.CYCLE = @CYCLE \r\n"
                             + " AND b.PERIOD = @PERIOD \r\n"
                             + " AND b.IS_PAYMENT = @IS_PAYMENT \r\n"
                             + " GROUP BY p.PERIOD,e.EMP_NO,p.CYCLE \r\n"
                             + " order by ID  ";



            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "PERIOD", obj.Period.Value },
                                                    { dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod  },
                                                    { dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod },
                                                    { dbconn.ParamSyntax + "NUMBEROFCYCLE", obj.NumberOfCycle },
                                                    { dbconn.ParamSyntax + "IS_PAYMENT", obj.IsPayment },
                                                    { dbconn.ParamSyntax + "CYCLE", obj.Period.sCycle} };


            DataTable dt = new DataTable();
            try
            {

                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns the CAREERID of every BONUS_DUE row in the filter's period, across all cycles. A
        /// career with rows in several cycles appears once per row.
        /// </summary>
        public DataTable GetBonusDueCareeridByPeriod(FilterBy filter, DbConnect dbconn)
        {
            // filter.Period.Value is bound as given, so it must match the stored PERIOD format
            // exactly.
            string sqlSelect = " SELECT CAREERID FROM BONUS_DUE WHERE PERIOD = @PERIOD ";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {  {dbconn.ParamSyntax + "PERIOD", filter.Period.Value } };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Counts ALLOWNCE rows for one allowance code and year, returning 0 when there are none.
        /// Callers can treat any positive result as meaning a record exists.
        /// </summary>
        public int IsHasRecord(string Code, string Year, DbConnect dbconn)
        {


            // COUNT(ID) skips rows whose ID is NULL.
            string sqlSelect = "SELECT COUNT(ID) FROM ALLOWNCE WHERE ALLOW_CODE=@ALLOW_CODE AND [YEAR]=@YEAR ";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "ALLOW_CODE", Code }
                                                     ,{ dbconn.ParamSyntax + "YEAR", Year }};
            int count = 0;
            try
            {
                // ExecuteScalar writes its result into count through the ref argument; count keeps
                // its initial 0 if nothing is written.
                dbconn.ExecuteScalar(sqlSelect, dbconn.dbTrans, ref count, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return count;

        }



        /// <summary>
        /// Removes every BONU_MAP row for the given employee type, not just one, so it clears all
        /// bonus codes mapped to that type.
        /// </summary>
        public void DeleteMappCode(string EmpType , DbConnect dbconn)
        {
            // BONU_MAP is a different table from BONUS_DUE and uses its own EMP_TYPE and BONU_CODE
            // columns.
            string sqlDELETE = "DELETE\r\n" +
                               "FROM BONU_MAP \r\n" +
                               "WHERE\r\n" +
                               "[EMP_TYPE] = @EMP_TYPE ";
            sqlDELETE = sqlDELETE.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "EMP_TYPE",EmpType}
                                                    };
            try
            {
                dbconn.ExecuteNonQuery(sqlDELETE, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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


        //Insert new
        public int InsertBonuMapping(BonusMapping obj, DbConnect dbconn)
        {
            // As in Insert, a normal return is always 0; failures reach the caller only as
            // exceptions.
            int a = 0;

            // Adds a single mapping row. No existing row is checked, so calling it twice with the
            // same pair produces whatever the table's constraints allow.
            string sqlInsert = "INSERT INTO BONU_MAP \r\n" +
                 " ( EMP_TYPE, \r\n" +
                 "     BONU_CODE\r\n" +              
                 " ) \r\n" +
                 " VALUES  ( @EMP_TYPE, \r\n" +
                 "           @BONU_CODE \r\n" +
                 "         ) ";

            sqlInsert = sqlInsert.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                                                    {dbconn.ParamSyntax + "EMP_TYPE",obj.EMP_TYPE},
                                                    {dbconn.ParamSyntax + "BONU_CODE",obj.BONU_CODE}
            };

            try
            {
                dbconn.ExecuteNonQuery(sqlInsert, dbconn.dbTrans, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                a = 1;
                throw e;
            }
            finally
            {
                param = null;
            }
            return a;
        }

        /// <summary>
        /// Returns every BONU_MAP row with no filter or ordering.
        /// </summary>
        public DataTable LoadBonMapingAll(DbConnect dbconn)
        {

            string sqlSelect = "SELECT * FROM BONU_MAP ";

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                // Resets the shared map, which this method never set, so the field stays empty
                // after each call.
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Sets BONU_CODE on every BONU_MAP row with this EMP_TYPE. If the type has no row, nothing
        /// changes and no row is added.
        /// </summary>
        public void UpdateBonuMappingByEmpType(BonusMapping obj, DbConnect dbconn)
        {
            String sqlUpdate = "\r\n" +
                               " UPDATE BONU_MAP \r\n" +
                               " SET    BONU_CODE=@BONU_CODE  WHERE EMP_TYPE=@EMP_TYPE";

            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {{ dbconn.ParamSyntax + "EMP_TYPE", obj.EMP_TYPE },
                                                     {dbconn.ParamSyntax + "BONU_CODE",obj.BONU_CODE} };

            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        public DataTable LoadBonMapingbyID(string EmpType, DbConnect dbconn)
        {

            string sqlSelect = "SELECT * FROM BONU_MAP WHERE EMP_TYPE=@EmpType ";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EmpType", EmpType } };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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


    }

}
