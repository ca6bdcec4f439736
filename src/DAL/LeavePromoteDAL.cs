/*
 * Writes employee leave-scheme rows to two tables with one parameter set. Each write runs first
 * against LV_EMP_PROMOTE and then against LV_PROMOTE. The second statement is wrapped in an IF
 * EXISTS check on INFORMATION_SCHEMA.TABLES, so a database without LV_PROMOTE skips it. Both run
 * through dbconn.dbTrans. A non-empty dbconn.ErrMsg after either one raises an Exception, so a
 * failure in the first keeps the second from running. Rows are matched by employee code, by
 * employee code with leave scheme, or by FK_LV.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class LeavePromoteDAL
    {
        /// <summary>
        /// Holds the parameters of the call in progress and is cleared in finally, so it keeps
        /// nothing between calls.
        /// </summary>
        Dictionary<string, object> param = null;
        public const string tablename = "LV_EMP_PROMOTE";
        /// <summary>
        /// This name goes into the IF EXISTS test as a string literal and is compared with
        /// TABLE_NAME alone, so a table of that name in any schema satisfies the check.
        /// </summary>
        public const string tablename_new = "LV_PROMOTE";

        public LeavePromoteDAL()
        { }

        /// <summary>
        /// Adds one row to each table without looking for an existing one, so two calls for the
        /// same employee and scheme give two rows, unless the database itself refuses it.
        /// </summary>
        public void Insert(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sql = @"INSERT INTO " + tablename + @"
(
[EMPCODE],
[LEAVE_SCHEME],
[EFFECTIVE_DATE],
[FK_LV]
)
Values( 
@EMPCODE,
@LEAVE_SCHEME,
@EFFECTIVE_DATE,
@FK_LV
)";
            // Every @ becomes ParamSyntax, matching the keys below, which are built with the same
            // prefix.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "EMPCODE", obj.Employee.No },
                        { dbconn.ParamSyntax + "LEAVE_SCHEME", obj.LEAVE_SCHEME },
                        { dbconn.ParamSyntax + "FK_LV", obj.FK_LV }
            };
            // default(DateTime), 1 January 0001, marks an unset date and is stored as NULL; any
            // other date is sent as given.
            if (obj.LV_EFF_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.LV_EFF_DATE);
            }
            // The second statement uses the same four placeholders, so the one dictionary serves
            // both.
            string sql_ = @"IF (EXISTS (SELECT * 
 FROM INFORMATION_SCHEMA.TABLES 
 WHERE TABLE_NAME = '" + tablename_new + @"')) 
BEGIN 
INSERT INTO " + tablename_new + @"
(
[EMPCODE],
[LEAVE_SCHEME],
[EFFECTIVE_DATE],
[FK_LV]
)
Values( 
@EMPCODE,
@LEAVE_SCHEME,
@EFFECTIVE_DATE,
@FK_LV
)
 END";
            sql_ = sql_.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                dbconn.ExecuteNonQuery(sql_, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
        }

        /// <summary>
        /// Changes only EFFECTIVE_DATE, in every row matching both EMPCODE and LEAVE_SCHEME;
        /// changing the scheme itself goes through UpdateByFK_LV.
        /// </summary>
        public void Update(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sql = @"
UPDATE " + tablename + @"
SET
[EFFECTIVE_DATE] = @EFFECTIVE_DATE
WHERE
EMPCODE = @EMPCODE AND LEAVE_SCHEME = @LEAVE_SCHEME";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "LEAVE_SCHEME", obj.LEAVE_SCHEME },
                        { dbconn.ParamSyntax + "EMPCODE", obj.Employee.No }          
            };
            if (obj.LV_EFF_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.LV_EFF_DATE);
            }
            string sql_ = @"IF (EXISTS (SELECT * 
 FROM INFORMATION_SCHEMA.TABLES 
 WHERE TABLE_NAME = '" + tablename_new + @"')) 
BEGIN 
UPDATE " + tablename_new + @"
SET
[EFFECTIVE_DATE] = @EFFECTIVE_DATE
WHERE
EMPCODE = @EMPCODE AND LEAVE_SCHEME = @LEAVE_SCHEME
 END";
            sql_ = sql_.Replace("@", dbconn.ParamSyntax);
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                dbconn.ExecuteNonQuery(sql_, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
        }

        /// <summary>
        /// Matches on FK_LV alone and overwrites both EFFECTIVE_DATE and LEAVE_SCHEME, so every row
        /// with that FK_LV gets the same values whatever its employee.
        /// </summary>
        public void UpdateByFK_LV(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sql = @"
UPDATE " + tablename + @"
SET
[EFFECTIVE_DATE] = @EFFECTIVE_DATE,
[LEAVE_SCHEME] = @LEAVE_SCHEME 
WHERE
FK_LV=@FK_LV";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "FK_LV", obj.FK_LV },
                        { dbconn.ParamSyntax + "LEAVE_SCHEME", obj.LEAVE_SCHEME }       
            };
            if (obj.LV_EFF_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.LV_EFF_DATE);
            }
            string sql_ = @"IF (EXISTS (SELECT * 
 FROM INFORMATION_SCHEMA.TABLES 
 WHERE TABLE_NAME = '" + tablename_new + @"')) 
BEGIN 
UPDATE " + tablename_new + @"
SET
[EFFECTIVE_DATE] = @EFFECTIVE_DATE,
[LEAVE_SCHEME] = @LEAVE_SCHEME 
WHERE
FK_LV=@FK_LV
 END";
            sql_ = sql_.Replace("@", dbconn.ParamSyntax);
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                dbconn.ExecuteNonQuery(sql_, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
        }

        /// <summary>
        /// Removes all of the employee's rows from both tables, whatever the scheme. DeleteByScheme
        /// limits this to one scheme, and DeleteByFK_LV selects by FK_LV instead.
        /// </summary>
        public void Delete(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM " + tablename + @"
WHERE
[EMPCODE] = @EMPCODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "EMPCODE", obj.Employee.No }     
            };
            string sql_ = @"IF (EXISTS (SELECT * 
 FROM INFORMATION_SCHEMA.TABLES 
 WHERE TABLE_NAME = '" + tablename_new + @"')) 
 BEGIN 
 DELETE FROM " + tablename_new + @"
WHERE
[EMPCODE] = @EMPCODE
 END";
            sql_ = sql_.Replace("@", dbconn.ParamSyntax);
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                dbconn.ExecuteNonQuery(sql_, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
        }

        /// <summary>
        /// An employee with no row for that scheme leaves both tables unchanged.
        /// </summary>
        public void DeleteByScheme(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM " + tablename + @"
WHERE
[EMPCODE] = @EMPCODE AND LEAVE_SCHEME =@LEAVE_SCHEME";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "EMPCODE", obj.Employee.No },     
                        { dbconn.ParamSyntax + "LEAVE_SCHEME", obj.LEAVE_SCHEME }     
            };
            string sql_ = @"IF (EXISTS (SELECT * 
 FROM INFORMATION_SCHEMA.TABLES 
 WHERE TABLE_NAME = '" + tablename_new + @"')) 
 BEGIN DELETE FROM " + tablename_new + @"
WHERE
[EMPCODE] = @EMPCODE AND LEAVE_SCHEME =@LEAVE_SCHEME
 END";
            sql_ = sql_.Replace("@", dbconn.ParamSyntax);
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                dbconn.ExecuteNonQuery(sql_, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
        }
        /// <summary>
        /// Here the dictionary is built before the @ replacement, which does not matter because its
        /// key carries ParamSyntax directly.
        /// </summary>
        public void DeleteByFK_LV(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM " + tablename + @"
WHERE
[FK_LV] = @FK_LV";

            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "FK_LV", obj.FK_LV }     
            };
            string sql_ = @"IF (EXISTS (SELECT * 
 FROM INFORMATION_SCHEMA.TABLES 
 WHERE TABLE_NAME = '" + tablename_new + @"')) 
 BEGIN 
 DELETE FROM " + tablename_new + @"
WHERE
[FK_LV] = @FK_LV
 END";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            sql_ = sql_.Replace("@", dbconn.ParamSyntax);
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                dbconn.ExecuteNonQuery(sql_, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
        }

        /// <summary>
        /// Runs both SELECTs on every call but returns only one of the two result sets, never a
        /// merge.
        /// </summary>
        public DataTable LoadByEmpNo(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "EMPCODE", obj.Employee.No }  
            };
            string sql = @"SELECT EMPCODE,LEAVE_SCHEME,EFFECTIVE_DATE,FK_LV 
 FROM " + tablename + @"
     WHERE
 [EMPCODE] = @EMPCODE";
            string sql_ = @"IF (EXISTS (SELECT * 
 FROM INFORMATION_SCHEMA.TABLES 
 WHERE TABLE_NAME = '" + tablename_new + @"')) 
 BEGIN SELECT EMPCODE,LEAVE_SCHEME,EFFECTIVE_DATE,FK_LV 
 FROM " + tablename_new + @"
     WHERE
 [EMPCODE] = @EMPCODE
 END";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            sql_ = sql_.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                DataTable dtNew = new DataTable();
                dbconn.FillTable(sql_, dbconn.dbTrans, dtNew, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // LV_PROMOTE rows are used only when LV_EMP_PROMOTE has none for the employee: 2
                // rows there and 3 in LV_PROMOTE return the 2, while 0 and 3 return the 3.
                if (dt.Rows.Count == 0)
                {
                    dt = dtNew;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
            return dt;
        }

    }
}
