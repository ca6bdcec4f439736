/*
 * Reads and writes the CASUAL table of casual-worker payroll entries, and builds report tables
 * from it joined with EMPLOYEE, CODE, ALLOWNCE, P_HTRX and BANKTRX. Every method follows the same
 * path. It composes SQL, rewrites "@" to dbconn.ParamSyntax, fills the shared param dictionary,
 * runs the SQL through a DbConnect method with dbconn.dbTrans, turns a non-empty dbconn.ErrMsg
 * into an exception, and clears param in finally. Readers fill a DataTable first and return it or
 * a reader over it. Filter text from the Casual object (Query fragments, PERIOD, CYCLE and BATCHNO
 * lists, SORTBY, TempTableName) is placed into the SQL as written, while department and section
 * lists go through MultiCurrencyDAL.BindList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Globalization;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no connection of its own; every method takes the DbConnect to use, and only the param
    /// field lives on an instance between calls.
    /// </summary>
    public class CasualDAL
    {
        /// <summary>
        /// Parameters of the call in progress, keyed by ParamSyntax plus a name so the keys match
        /// the rewritten placeholders. Each method assigns a new dictionary and sets it to null in
        /// finally, so it is null between calls and holds one call's parameters at a time.
        /// </summary>
        private Dictionary<string, object> param;
        /// <summary>
        /// Name of the table every statement in this class works on.
        /// </summary>
        public const string tablename = "CASUAL";
        public CasualDAL()
        {
        }
      
        /// <summary>
        /// Loads every entry of one batch in one PERIOD and CYCLE, with the employee name and the
        /// descriptions of the department (CODE category DEP), the section (SEC) and the five
        /// allowance codes. Allowance descriptions come from the ALLOWNCE row for the year of
        /// PERIOD_OBJ, so a code with no row for that year gets a null description. The name comes
        /// from a subquery, so an entry whose EMPCODE has no EMPLOYEE row is still returned, with a
        /// null EMPNAME.
        /// </summary>
        public IDataReader LoadAllDataByBatchNo(Casual obj, DbConnect dbconn)
        {
            string psql = @"SELECT 
 [EMPCODE],
 (SELECT EMP_NAME FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO = CASUAL.EMPCODE)EMPNAME,
 [PDATE],
 [PERIOD],
 [BATCHNO],
 [ID],
 [VOUCHER],
 (SELECT [DESC] FROM CODE WHERE CODE.CODE = CASUAL.DEPARTMENT_CODE AND CODE.CATEGORY = 'DEP')DEPARTMENT_CODE_DESC,
 [DEPARTMENT_CODE],
 [RATE],
 [HOUR],
 [AMOUNT],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE1 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE1_DESC,
 ALLOW_CODE1,
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE2 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE2_DESC,
 [ALLOW_CODE2],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE3 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE3_DESC,
 [ALLOW_CODE3],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE4 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE4_DESC,
 [ALLOW_CODE4],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE5 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE5_DESC,
 [ALLOW_CODE5],
 [AMOUNT1],
 [AMOUNT2],
 [AMOUNT3],
 [AMOUNT4],
 [AMOUNT5],
 [TOTAL_AMOUNT],
 (SELECT [DESC] FROM CODE WHERE CODE.CODE = CASUAL.SECTION_CODE AND CODE.CATEGORY = 'SEC')SECTION_CODE_DESC,
 [SECTION_CODE],
 [CYCLE],
 [COMPANYCODE]
 FROM CASUAL WHERE BATCHNO=@BATCHNO AND PERIOD=@PERIOD AND CYCLE=@CYCLE";
            DataTable dt = new DataTable();
            // YEAR is read from PERIOD_OBJ, so PERIOD_OBJ must be set even though PERIOD is bound
            // on its own.
            param = new Dictionary<string, object>
            {                
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO},
                {  dbconn.ParamSyntax + "YEAR", obj.PERIOD_OBJ.Year},
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };
            // The SQL is written with "@" placeholders; replacing each "@" with the provider
            // prefix makes them match the dictionary keys, which were built with the same
            // ParamSyntax.
            psql = psql.Replace("@", dbconn.ParamSyntax);



            try
            {



                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                // FillTable reports failure through dbconn.ErrMsg. The message is trimmed first,
                // so whitespace alone counts as no error, and ErrMsg must not be null at this
                // point.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception( dbconn.ErrMsg.Trim());
                }
                 

                
            }
            catch (Exception ex)
            {
                // The same exception object is rethrown, so failures thrown by DbConnect and
                // failures reported through ErrMsg reach the caller the same way; finally still
                // clears param.
                throw ex;
            }
            finally
            {
                param = null;
            }
           
            // The reader runs over the DataTable that is already filled, so the caller iterates
            // data held in memory rather than an open database command.
            return dt.CreateDataReader();
        }


        /// <summary>
        /// Returns one page of a batch's entries. ROW_NUMBER over CASUAL.ID descending makes the
        /// highest ID RANK 1, and BETWEEN is inclusive: Start 1 and End 20 give the 20 highest IDs,
        /// and Start 21 and End 40 give the next 20. This query joins EMPLOYEE directly, so entries
        /// without a matching employee are left out. XQuery and UQuery sit in the inner WHERE, so
        /// ranks are counted over the filtered rows only.
        /// </summary>
        public IDataReader LoadAllDataByBatchNoAndRowRange(Casual obj,RowRange range, DbConnect dbconn)
        {
            string psql = @"SELECT * FROM (SELECT 
 [EMPCODE],
  EMP_NAME EMPNAME,
 [PDATE],
 [PERIOD],
 [BATCHNO],
 CASUAL.[ID],
 [VOUCHER],
 (SELECT [DESC] FROM CODE WHERE CODE.CODE = CASUAL.DEPARTMENT_CODE AND CODE.CATEGORY = 'DEP')DEPARTMENT_CODE_DESC,
 CASUAL.[DEPARTMENT_CODE],
 [RATE],
 [HOUR],
 [AMOUNT],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE1 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE1_DESC,
 ALLOW_CODE1,
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE2 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE2_DESC,
 [ALLOW_CODE2],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE3 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE3_DESC,
 [ALLOW_CODE3],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE4 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE4_DESC,
 [ALLOW_CODE4],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE5 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE5_DESC,
 [ALLOW_CODE5],
 [AMOUNT1],
 [AMOUNT2],
 [AMOUNT3],
 [AMOUNT4],
 [AMOUNT5],
 [TOTAL_AMOUNT],
 (SELECT [DESC] FROM CODE WHERE CODE.CODE = CASUAL.SECTION_CODE AND CODE.CATEGORY = 'SEC')SECTION_CODE_DESC,
 CASUAL.[SECTION_CODE],
 [CYCLE],
 CASUAL.[COMPANYCODE], ROW_NUMBER() OVER (ORDER BY CASUAL.ID DESC) AS RANK FROM CASUAL,EMPLOYEE WHERE BATCHNO=@BATCHNO AND PERIOD=@PERIOD AND CYCLE=@CYCLE 
 AND CASUAL.EMPCODE = EMPLOYEE.EMP_NO " + obj.Query.XQuery + obj.Query.UQuery + @")AS CASUAL
 WHERE RANK BETWEEN @Start AND @End ORDER BY RANK,EMPCODE,ID";


            DataTable dt = new DataTable();
            // Start and End come from the RowRange and are bound as parameters, while the Query
            // fragments are concatenated into the inner query.
            param = new Dictionary<string, object>
            {                
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO},
                {  dbconn.ParamSyntax + "YEAR", obj.PERIOD_OBJ.Year},
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {  dbconn.ParamSyntax + "Start", range.Start},
                {  dbconn.ParamSyntax + "End", range.End} 
            };
            psql = psql.Replace("@", dbconn.ParamSyntax);



            try
            {



                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }



            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt.CreateDataReader();
        }

        /// <summary>
        /// Adds one entry; ID is not among the written columns. COMPANYCODE is written only when it
        /// differs from string.Empty; otherwise the column is left out of both lists. A null
        /// COMPANYCODE also differs from string.Empty, so it is included.
        /// </summary>
        public void Insert(Casual obj, DbConnect dbconn)
        {


            string sql = @"INSERT INTO 
 CASUAL
( 
 [EMPCODE], 
 [PDATE], 
 [PERIOD], 
 [BATCHNO], 
 [VOUCHER], 
 [DEPARTMENT_CODE], 
 [RATE], 
 [HOUR], 
 [AMOUNT], 
 [ALLOW_CODE1], 
 [ALLOW_CODE2], 
 [ALLOW_CODE3], 
 [ALLOW_CODE4], 
 [ALLOW_CODE5], 
 [AMOUNT1], 
 [AMOUNT2], 
 [AMOUNT3], 
 [AMOUNT4], 
 [AMOUNT5], 
 [TOTAL_AMOUNT], 
 [SECTION_CODE], 
 [CYCLE] " + (obj.COMPANYCODE != string.Empty ? @"
 ,[COMPANYCODE] " : " ") + @"
 )  
values( 
 @EMPCODE, 
 @PDATE, 
 @PERIOD, 
 @BATCHNO, 
 @VOUCHER, 
 @DEPARTMENT_CODE, 
 @RATE, 
 @HOUR, 
 @AMOUNT, 
 @ALLOW_CODE1, 
 @ALLOW_CODE2, 
 @ALLOW_CODE3, 
 @ALLOW_CODE4, 
 @ALLOW_CODE5, 
 @AMOUNT1, 
 @AMOUNT2, 
 @AMOUNT3, 
 @AMOUNT4, 
 @AMOUNT5, 
 @TOTAL_AMOUNT, 
 @SECTION_CODE, 
 @CYCLE " + (obj.COMPANYCODE != string.Empty ? @"
 ,@COMPANYCODE " : " ") + @"
 ) ";


            // This Replace also covers the optional COMPANYCODE fragment, so that placeholder gets
            // the same prefix as the rest.
            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "EMPCODE", obj.EMPCODE},
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO},
                {  dbconn.ParamSyntax + "VOUCHER", obj.VOUCHER},
                {  dbconn.ParamSyntax + "DEPARTMENT_CODE", obj.DEPARTMENT_CODE},
                {  dbconn.ParamSyntax + "RATE", obj.RATE},
                {  dbconn.ParamSyntax + "HOUR", obj.HOUR},
                {  dbconn.ParamSyntax + "AMOUNT", obj.AMOUNT},
                {  dbconn.ParamSyntax + "ALLOW_CODE1", obj.ALLOW_CODE1},
                {  dbconn.ParamSyntax + "ALLOW_CODE2", obj.ALLOW_CODE2},
                {  dbconn.ParamSyntax + "ALLOW_CODE3", obj.ALLOW_CODE3},
                {  dbconn.ParamSyntax + "ALLOW_CODE4", obj.ALLOW_CODE4},
                {  dbconn.ParamSyntax + "ALLOW_CODE5", obj.ALLOW_CODE5},
                {  dbconn.ParamSyntax + "AMOUNT1", obj.AMOUNT1},
                {  dbconn.ParamSyntax + "AMOUNT2", obj.AMOUNT2},
                {  dbconn.ParamSyntax + "AMOUNT3", obj.AMOUNT3},
                {  dbconn.ParamSyntax + "AMOUNT4", obj.AMOUNT4},
                {  dbconn.ParamSyntax + "AMOUNT5", obj.AMOUNT5},
                {  dbconn.ParamSyntax + "TOTAL_AMOUNT", obj.TOTAL_AMOUNT},
                {  dbconn.ParamSyntax + "SECTION_CODE", obj.SECTION_CODE},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {  dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANYCODE}
            };

            // A PDATE still at default(DateTime) counts as unset and is stored as NULL rather than
            // as the minimum date.
            if (obj.PDATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "PDATE", System.DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PDATE", obj.PDATE);
            }


            try
            {

                // Like FillTable, ExecuteNonQuery runs with dbconn.dbTrans and reports errors
                // through ErrMsg, which is checked right after.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
               
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }


        }

        /// <summary>
        /// Overwrites every column of the row whose ID equals obj.ID, including EMPCODE, PERIOD,
        /// BATCHNO and CYCLE, so the object must be fully populated. COMPANYCODE is changed only
        /// when it differs from string.Empty. An ID that matches no row changes nothing.
        /// </summary>
        public void Update(Casual obj, DbConnect dbconn)
        {


            string sql = @"UPDATE  CASUAL SET 
 [EMPCODE]=@EMPCODE, 
 [PDATE]=@PDATE, 
 [PERIOD]=@PERIOD, 
 [BATCHNO]=@BATCHNO, 
 [VOUCHER]=@VOUCHER, 
 [DEPARTMENT_CODE]=@DEPARTMENT_CODE, 
 [RATE]=@RATE, 
 [HOUR]=@HOUR, 
 [AMOUNT]=@AMOUNT, 
 [ALLOW_CODE1]=@ALLOW_CODE1, 
 [ALLOW_CODE2]=@ALLOW_CODE2, 
 [ALLOW_CODE3]=@ALLOW_CODE3, 
 [ALLOW_CODE4]=@ALLOW_CODE4, 
 [ALLOW_CODE5]=@ALLOW_CODE5, 
 [AMOUNT1]=@AMOUNT1, 
 [AMOUNT2]=@AMOUNT2, 
 [AMOUNT3]=@AMOUNT3, 
 [AMOUNT4]=@AMOUNT4, 
 [AMOUNT5]=@AMOUNT5, 
 [TOTAL_AMOUNT]=@TOTAL_AMOUNT, 
 [SECTION_CODE]=@SECTION_CODE, 
 [CYCLE]=@CYCLE " + (obj.COMPANYCODE != string.Empty ? @"
 ,[COMPANYCODE]=@COMPANYCODE " : " ") + @"
 WHERE  
 [ID]=@ID ";


            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "EMPCODE", obj.EMPCODE},
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO},
                {  dbconn.ParamSyntax + "VOUCHER", obj.VOUCHER},
                {  dbconn.ParamSyntax + "DEPARTMENT_CODE", obj.DEPARTMENT_CODE},
                {  dbconn.ParamSyntax + "RATE", obj.RATE},
                {  dbconn.ParamSyntax + "HOUR", obj.HOUR},
                {  dbconn.ParamSyntax + "AMOUNT", obj.AMOUNT},
                {  dbconn.ParamSyntax + "ALLOW_CODE1", obj.ALLOW_CODE1},
                {  dbconn.ParamSyntax + "ALLOW_CODE2", obj.ALLOW_CODE2},
                {  dbconn.ParamSyntax + "ALLOW_CODE3", obj.ALLOW_CODE3},
                {  dbconn.ParamSyntax + "ALLOW_CODE4", obj.ALLOW_CODE4},
                {  dbconn.ParamSyntax + "ALLOW_CODE5", obj.ALLOW_CODE5},
                {  dbconn.ParamSyntax + "AMOUNT1", obj.AMOUNT1},
                {  dbconn.ParamSyntax + "AMOUNT2", obj.AMOUNT2},
                {  dbconn.ParamSyntax + "AMOUNT3", obj.AMOUNT3},
                {  dbconn.ParamSyntax + "AMOUNT4", obj.AMOUNT4},
                {  dbconn.ParamSyntax + "AMOUNT5", obj.AMOUNT5},
                {  dbconn.ParamSyntax + "TOTAL_AMOUNT", obj.TOTAL_AMOUNT},
                {  dbconn.ParamSyntax + "SECTION_CODE", obj.SECTION_CODE},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {  dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANYCODE},
                {  dbconn.ParamSyntax + "ID", obj.ID}
            };

            // Same rule as Insert: an unset PDATE is written as NULL, which clears any date the
            // row held.
            if (obj.PDATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "PDATE", System.DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PDATE", obj.PDATE);
            }

            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                     throw new Exception(dbconn.ErrMsg.Trim());
                }

               
            }
            catch (Exception ex)
            {
                throw ex;
                
            }
            finally
            {
                param = null;
            }


        }

        /// <summary>
        /// Deletes the single row with obj.ID; ID is the only field read from obj.
        /// </summary>
        public void DeleteByID(Casual obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM CASUAL
WHERE
[ID] = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "ID", obj.ID}
            };
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                     throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
                
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Deletes every row of obj.BATCHNO across all periods and cycles;
        /// DeleteByBatchNoAndPeriodAndCycle narrows the same delete to one period and cycle.
        /// </summary>
        public void DeleteByBatch(Casual obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM CASUAL
WHERE
[BATCHNO] = @BATCHNO";
            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO}
            };
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                     throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
             
            }
            finally
            {
                param = null;
            }
        }

        public void DeleteByBatchNoAndPeriodAndCycle(Casual obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM CASUAL
WHERE
[BATCHNO] = @BATCHNO AND PERIOD=@PERIOD AND CYCLE=@CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO},
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
                
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Lists each distinct PERIOD and CYCLE pair whose PERIOD lies between listPeriod[0].Value
        /// and listPeriod[1].Value, both inclusive. The list needs at least two items with the
        /// lower bound first: with fewer, indexing throws before any SQL runs, and with reversed
        /// bounds BETWEEN matches nothing. Rows are ordered by PERIOD only, so the order of cycles
        /// within a period is not fixed.
        /// </summary>
        public IDataReader LoadDistinctPeriodAndCycleByYear(List<Period> listPeriod, DbConnect dbconn)
        {
            string psql = @"SELECT DISTINCT PERIOD, CYCLE FROM CASUAL WHERE PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD ORDER BY PERIOD";
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "FROMPERIOD", listPeriod[0].Value},
                {  dbconn.ParamSyntax + "TOPERIOD", listPeriod[1].Value}
            };
            psql = psql.Replace("@", dbconn.ParamSyntax);

            try
            {

                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
               
     
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

           
            return dt.CreateDataReader();
        }

        /// <summary>
        /// Moves every entry of oldObj's batch, period and cycle to newObj.BATCHNO. Only BATCHNO is
        /// read from newObj, so period and cycle stay as they were, and rows already under the new
        /// batch number in that period and cycle are simply joined by the moved ones.
        /// </summary>
        public void UpdateBatchNoByPeriodAndCycle(Casual oldObj, Casual newObj, DbConnect dbconn)
        {
            string sql = @"UPDATE  CASUAL SET 
 [BATCHNO]=@NEWBATCHNO 
 WHERE  
 [BATCHNO]=@OLDBATCHNO AND PERIOD=@PERIOD AND CYCLE=@CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "NEWBATCHNO", newObj.BATCHNO},
                {  dbconn.ParamSyntax + "OLDBATCHNO", oldObj.BATCHNO},
                {  dbconn.ParamSyntax + "PERIOD", oldObj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", oldObj.CYCLE}
            };

            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                     throw new Exception(dbconn.ErrMsg.Trim());
                }

   
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }


        }
        /// <summary>
        /// Counts a batch's entries in one period and cycle that join an EMPLOYEE row and pass
        /// Query.XQuery, which is the same join and XQuery filter the paged loaders use, without
        /// UQuery.
        /// </summary>
        public int RecordCountByBatchNoAndPeriodAndCycle(Casual obj, DbConnect dbconn)
        {
            int count = 0;
            string sql = @"SELECT COUNT(*) FROM CASUAL,EMPLOYEE 
 WHERE  BATCHNO=@BATCHNO AND PERIOD=@PERIOD AND CYCLE=@CYCLE 
 AND CASUAL.EMPCODE = EMPLOYEE.EMP_NO " + obj.Query.XQuery;

            param = new Dictionary<string, object>
            {                
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO},
                {  dbconn.ParamSyntax + "YEAR", obj.PERIOD_OBJ.Year},
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {

                // count is passed by ref so ExecuteScalar can store the COUNT result in it; it
                // starts at 0.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref count, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return count;
        }

        /// <summary>
        /// Summarises entries per department, section and worker type for the listed department and
        /// section codes, optionally within a PDATE range. WORKER_TYPE is a grouping column, so
        /// each row fills only the three columns of its own type (C, A or N) and has 0 in the other
        /// six. A department and section with both C and A workers gives two rows, one with C_
        /// figures and one with A_ figures.
        /// </summary>
        public IDataReader LoadByCostCenterAndDeparmentAndDate(Casual obj, DbConnect dbconn)
        {
            string fromDate = "";
            string toDate = "";
            if (obj.FROMDATE != DateTime.MinValue)
            {
                // The date is written as yyyy/MM/dd, parsed back as UTC and written again in the
                // same format, so the result is the calendar day of FROMDATE with the time
                // dropped; 14:30 on a day gives the same text as midnight. TODATE is converted
                // whenever FROMDATE is set, so the two must be set together.
                fromDate = new DateTimeOffset(DateTime.ParseExact(obj.FROMDATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                toDate = new DateTimeOffset(DateTime.ParseExact(obj.TODATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            }
            param = new Dictionary<string, object>();
            // BindList adds the department values to param and returns the text placed inside IN
            // (...), so param has to exist before it is called. No "@" Replace runs in this
            // method, so that text is used exactly as BindList produced it.
            string depParams = MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn);
            string secParams = MultiCurrencyDAL.BindList(param, obj.SECTION_CODE, "SECTION_CODE", dbconn);
            string psql = @"SELECT  
 (SELECT [DESC] FROM CODE WHERE CATEGORY = 'DEP' AND CODE = C.DEPARTMENT_CODE)DEPARTMENT_CODE,
 (SELECT [DESC] FROM CODE WHERE CATEGORY = 'SEC' AND CODE = C.SECTION_CODE)SECTION_CODE,
 CASE WHEN EMPLOYEE.WORKER_TYPE = 'C' THEN ISNULL(SUM(TOTAL_AMOUNT),0)  ELSE 0
END C_TOTAL_AMOUNT,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'C' THEN ISNULL(SUM(([HOUR])),0)  ELSE 0
END C_HOUR,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'C' THEN ISNULL(COUNT(DISTINCT(EMPCODE)),0)  ELSE 0
END C_WORKER,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'A' THEN ISNULL(SUM(TOTAL_AMOUNT),0)  ELSE 0
END A_TOTAL_AMOUNT,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'A' THEN ISNULL(SUM(([HOUR])),0)  ELSE 0
END A_HOUR,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'A' THEN ISNULL(COUNT(DISTINCT(EMPCODE)),0)  ELSE 0
END A_WORKER,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'N' THEN ISNULL(SUM(TOTAL_AMOUNT),0) ELSE 0
END N_TOTAL_AMOUNT,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'N' THEN  SUM(ISNULL([HOUR],0)) ELSE 0
END N_HOUR,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'N' THEN ISNULL(COUNT(DISTINCT(EMPCODE)),0)  ELSE 0
END N_WORKER
 FROM CASUAL C, EMPLOYEE 
 WHERE C.DEPARTMENT_CODE IN (" + depParams + @")
 AND EMPLOYEE.EMP_NO = C.EMPCODE
 AND C.SECTION_CODE IN (" + secParams + ")";

            // The date filter is added only when FROMDATE is set, and the day strings go into the
            // SQL as quoted literals, not as parameters.
            if (obj.FROMDATE != DateTime.MinValue)
            {
                psql = psql + @"
 AND C.PDATE BETWEEN '" + fromDate + "' AND '" + toDate + "'";
            }

            // Only A, N and C workers are kept, so the three CASE groups cover every grouped row.
            // XQuery and UQuery follow the EMP_NO condition, so they must continue the WHERE
            // clause (start with AND) or be empty.
            psql = psql + @"
 AND (EMPLOYEE.WORKER_TYPE = 'A' OR EMPLOYEE.WORKER_TYPE = 'N' OR EMPLOYEE.WORKER_TYPE = 'C') 
 AND EMPLOYEE.EMP_NO <> ''" + obj.Query.XQuery + obj.Query.UQuery + @"
 GROUP BY C.DEPARTMENT_CODE,C.SECTION_CODE,WORKER_TYPE
 ORDER BY DEPARTMENT_CODE";

            DataTable dt = new DataTable();

            try
            {

                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt.CreateDataReader();
        }

        /// <summary>
        /// Gives the same per-worker-type summary as LoadByCostCenterAndDeparmentAndDate, but
        /// grouped by PDATE: up to three rows per day, one for each worker type present. Here
        /// FROMDATE and TODATE are always converted, while the PDATE condition is still added only
        /// when FROMDATE is set.
        /// </summary>
        public IDataReader LoadByDateRange(Casual obj, DbConnect dbconn)
        {


            string fromDate = "";
            string toDate = "";
            fromDate = new DateTimeOffset(DateTime.ParseExact(obj.FROMDATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            toDate = new DateTimeOffset(DateTime.ParseExact(obj.TODATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

            param = new Dictionary<string, object>();
            string psql = @"SELECT  PDATE,
 CASE WHEN EMPLOYEE.WORKER_TYPE = 'C' THEN ISNULL(SUM(TOTAL_AMOUNT),0)  ELSE 0
END C_TOTAL_AMOUNT,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'C' THEN ISNULL(SUM(([HOUR])),0)  ELSE 0
END C_HOUR,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'C' THEN ISNULL(COUNT(DISTINCT(EMPCODE)),0)  ELSE 0
END C_WORKER,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'A' THEN ISNULL(SUM(TOTAL_AMOUNT),0)  ELSE 0
END A_TOTAL_AMOUNT,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'A' THEN ISNULL(SUM(([HOUR])),0)  ELSE 0
END A_HOUR,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'A' THEN ISNULL(COUNT(DISTINCT(EMPCODE)),0)  ELSE 0
END A_WORKER,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'N' THEN ISNULL(SUM(TOTAL_AMOUNT),0) ELSE 0
END N_TOTAL_AMOUNT,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'N' THEN  SUM(ISNULL([HOUR],0)) ELSE 0
END N_HOUR,
CASE WHEN EMPLOYEE.WORKER_TYPE = 'N' THEN ISNULL(COUNT(DISTINCT(EMPCODE)),0)  ELSE 0
END N_WORKER
 FROM CASUAL C, EMPLOYEE
 WHERE ";

            // REPORTTYPE chooses the code filters: "1" both department and section, "2" section
            // only, "3" department only, and any other value neither. Each branch ends its
            // fragment with AND, so the join condition appended next completes it; when no branch
            // runs, the WHERE starts with that join.
            if (obj.REPORTTYPE == "1")
            {
                psql = psql + @"
 C.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn) + ")"
 + @"
 AND C.SECTION_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.SECTION_CODE, "SECTION_CODE", dbconn) + ") AND";
            }
            else if (obj.REPORTTYPE == "2")
            {
                psql = psql +@"
 C.SECTION_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.SECTION_CODE, "SECTION_CODE", dbconn) + ") AND";
            }
            else if (obj.REPORTTYPE == "3")
            {
                psql = psql + @"
 C.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn) + ") AND";
            }
           
            psql = psql + @"
  EMPLOYEE.EMP_NO = C.EMPCODE";
            if (obj.FROMDATE != DateTime.MinValue)
            {
                psql = psql + @"
 AND C.PDATE BETWEEN '" + fromDate + "' AND '" + toDate + "'";
            }
            psql = psql + @"
 AND (EMPLOYEE.WORKER_TYPE = 'A' OR EMPLOYEE.WORKER_TYPE = 'N' OR EMPLOYEE.WORKER_TYPE = 'C') 
 AND EMPLOYEE.EMP_NO <> ''" + obj.Query.XQuery + obj.Query.UQuery + @"
 GROUP BY PDATE,WORKER_TYPE 
 ORDER BY PDATE ";


            DataTable dt = new DataTable();

            try
            {

                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt.CreateDataReader();
        }

        /// <summary>
        /// Returns every column of CASUAL and EMPLOYEE for one period and cycle, with EMP_NAME
        /// listed again. Because of SELECT *, the column set follows whatever both tables hold.
        /// Entries without an EMPLOYEE row are dropped by the join.
        /// </summary>
        public DataTable LoadDataByPeriodAndCycle(Casual obj, DbConnect dbconn)
        {
            string psql = @"SELECT *,EMP_NAME FROM CASUAL,EMPLOYEE  WHERE PERIOD=@PERIOD AND CYCLE = @CYCLE AND CASUAL.EMPCODE = EMPLOYEE.EMP_NO " + obj.Query.XQuery;
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>
            {             
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };
            psql = psql.Replace("@", dbconn.ParamSyntax);



            try
            {



                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Lists the batch numbers used in CASUAL that also exist as CODE rows of category BAT with
        /// ISACTIVE = 1, so batches whose code is inactive or missing are omitted. No parameters
        /// are built; finally still clears param.
        /// </summary>
        public DataTable LoadDistictBatchNo(DbConnect dbconn)
        {
            string psql = "SELECT DISTINCT BATCHNO FROM CASUAL,CODE WHERE BATCHNO = CODE  AND CATEGORY ='BAT' AND ISACTIVE =1";

            DataTable dt = new DataTable();

            try
            {



                dbconn.FillTable(psql, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }


            return dt;
        }


        

        /// <summary>
        /// Builds a per-entry listing with payroll deductions and payment splits, shown once per
        /// employee. One SQL batch does all the work: it drops the temp table named by
        /// TempTableName if present, fills it with the EMP_NO values in obj.EMPCODE, runs the CTE
        /// query and drops the table again. EMPCODE, PERIOD, CYCLE and BATCHNO must be ready-made
        /// list text, because each goes inside IN (...) as is.
        /// </summary>
        public DataTable LoadTransactionListingReport(Casual obj, DbConnect dbconn)
        {
            param = new Dictionary<string, object>();
            // OBJECT_ID on tempdb finds a table of that name left in the session, so SELECT INTO
            // can create it again without a name clash.
            string psql = @" IF OBJECT_ID('tempdb.." + obj.TempTableName + @"') IS NOT NULL 
 DROP TABLE " + obj.TempTableName;
            psql = psql + @"
 SELECT EMP_NO INTO " + obj.TempTableName + @" FROM EMPLOYEE WHERE  EMP_NO IN (" + obj.EMPCODE + ") ";
            // T1 joins each casual entry with its P_HTRX and BANKTRX rows for the same employee,
            // period and cycle, which repeats the entry once per such row. Grouping by the entry's
            // columns, C.ID among them, collapses it back to one row per entry. ROWID numbers an
            // employee's entries from 1. CDAC, SINDA, MOSQ and EUCF sum AMT_EE; SDF sums AMT_ER;
            // CPFEMP gives both. CASH, BANK, CHEQ and OTHER split BANKTRX by BANK_ID and sign over
            // all the listed periods and cycles.
            psql = psql + @"
;WITH T1 AS 
 (SELECT ROW_NUMBER()  
 OVER (PARTITION BY C.EMPCODE  
 ORDER BY C.EMPCODE DESC) AS ROWID, 
 C.EMPCODE,(SELECT EMP_NAME FROM EMPLOYEE WHERE EMP_NO = C.EMPCODE)EMPNAME,C.BATCHNO,C.PERIOD,C.CYCLE,C.PDATE,C.VOUCHER,C.DEPARTMENT_CODE,C.RATE,C.HOUR,C.AMOUNT , 
  (ISNULL(C.AMOUNT1,0)+ ISNULL(C.AMOUNT2,0)+ISNULL(C.AMOUNT3,0)+ISNULL(C.AMOUNT4,0)+ISNULL(C.AMOUNT5,0))TOTAL_ALLOW,
 (SELECT ISNULL(SUM(AMT_EE),0) FROM P_HTRX WHERE EMPCODE = P.EMPCODE AND PAYCODE = 'CDAC' AND PERIOD =P.PERIOD AND CYCLE =P.CYCLE) [CDAC], 
 (SELECT ISNULL(SUM(AMT_EE),0) FROM P_HTRX WHERE EMPCODE = P.EMPCODE AND PAYCODE = 'CPFEMP' AND PERIOD =P.PERIOD AND CYCLE =P.CYCLE) [CPFEE], 
 (SELECT ISNULL(SUM(AMT_ER),0) FROM P_HTRX WHERE EMPCODE = P.EMPCODE AND PAYCODE = 'CPFEMP' AND PERIOD  =P.PERIOD AND CYCLE =P.CYCLE) [CPFER],  
 (SELECT ISNULL(SUM(AMT_EE),0) FROM P_HTRX WHERE EMPCODE = P.EMPCODE AND PAYCODE = 'SINDA' AND PERIOD  =P.PERIOD AND CYCLE =P.CYCLE) [SINDA], 
 (SELECT ISNULL(SUM(AMT_EE),0) FROM P_HTRX WHERE EMPCODE = P.EMPCODE AND PAYCODE = 'MOSQ' AND PERIOD  =P.PERIOD AND CYCLE =P.CYCLE) [MOSQ], 
 (SELECT ISNULL(SUM(AMT_ER),0) FROM P_HTRX WHERE EMPCODE = P.EMPCODE AND PAYCODE = 'SDF' AND PERIOD  =P.PERIOD AND CYCLE =P.CYCLE) [SDF], 
 (SELECT ISNULL(SUM(AMT_EE),0) FROM P_HTRX WHERE EMPCODE = P.EMPCODE AND PAYCODE = 'EUCF' AND PERIOD  =P.PERIOD AND CYCLE =P.CYCLE) [EUCF], 
 (SELECT ISNULL(SUM(BANKTRX.TRAN_AMT),0) FROM BANKTRX WHERE EMP_NO = P.EMPCODE AND PERIOD IN (" + obj.PERIOD + ") AND CYCLE IN (" + obj.CYCLE + @") AND (BANKTRX.TRAN_AMT>0 AND BANKTRX.BANK_ID ='CASH')) [CASH],  
 (SELECT ISNULL(SUM(BANKTRX.TRAN_AMT),0) FROM BANKTRX WHERE EMP_NO = P.EMPCODE AND PERIOD IN (" + obj.PERIOD + ") AND CYCLE IN (" + obj.CYCLE + @") AND (BANKTRX.TRAN_AMT>0 AND BANKTRX.BANK_ID NOT IN ('CASH','CHEQ'))) [BANK], 
 (SELECT ISNULL(SUM(BANKTRX.TRAN_AMT),0) FROM BANKTRX WHERE EMP_NO = P.EMPCODE AND PERIOD IN (" + obj.PERIOD + ") AND CYCLE IN (" + obj.CYCLE + @") AND (BANKTRX.TRAN_AMT>0 AND BANKTRX.BANK_ID='CHEQ')) [CHEQ], 
 (SELECT ISNULL(SUM(BANKTRX.TRAN_AMT),0) FROM BANKTRX WHERE EMP_NO = P.EMPCODE AND PERIOD IN (" + obj.PERIOD + ") AND CYCLE IN (" + obj.CYCLE + @") AND (BANKTRX.TRAN_AMT<0 AND BANKTRX.BANK_ID IN('CHEQ','BANK'))) [OTHER] 
 FROM CASUAL C,P_HTRX P,BANKTRX B," + obj.TempTableName + @" T
 WHERE C.EMPCODE=P.EMPCODE 
 AND C.PERIOD=P.PERIOD 
 AND C.CYCLE=P.CYCLE 
 AND C.PERIOD  IN(" + obj.PERIOD + ") "

 +@"
  AND  T.EMP_NO = C.EMPCODE "
 + @"
 AND C.CYCLE IN (" + obj.CYCLE + ") ";
            // Uses the same day-only conversion as the other report methods and is skipped when
            // FROMDATE is unset.
            if(obj.FROMDATE != DateTime.MinValue)
            {
                string fromDate = new DateTimeOffset(DateTime.ParseExact(obj.FROMDATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                string toDate = new DateTimeOffset(DateTime.ParseExact(obj.TODATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                psql = psql + @"
 AND C.PDATE BETWEEN '" + fromDate + "' AND '" + toDate + "' ";
            }

            // Trial-run rows, the listed pay codes and zero amounts are filtered out of P_HTRX, so
            // an entry with no remaining payroll row, or no BANKTRX row in its period and cycle,
            // does not appear. The UNION keeps the full columns only on each employee's highest
            // ROWID and zeroes the deduction and payment columns on the rest, so an employee with
            // ROWIDs 1, 2 and 3 shows zeros on 1 and 2 and the totals on 3. SORTBY becomes the
            // ORDER BY text.
            psql = psql + @"
 AND C.BATCHNO IN (" + obj.BATCHNO + @") 
 AND C.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn) + ") "
+ @"
 AND C.SECTION_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.SECTION_CODE, "SECTION_CODE", dbconn) + @")
 AND C.EMPCODE=B.EMP_NO 
 AND C.PERIOD=B.PERIOD 
 AND C.CYCLE=B.CYCLE 
 AND (P.PAYCODE IS NOT NULL OR P.PAYCODE <> '') 
 AND (P.TRIAL_RUN <> 'T' OR P.TRIAL_RUN IS NULL)  
 AND P.PAYCODE NOT IN ('FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL', 'ANLV_CUR', 'SICKLV_CUR', 'TOTAL_BONUS', 'RESTAMT','TOTAL_GROSS_WAGE')  
 AND (AMT_EE <> 0 OR AMT_ER <> 0) 
 GROUP BY C.EMPCODE,C.BATCHNO,C.PERIOD,C.CYCLE,C.PDATE,C.VOUCHER,C.DEPARTMENT_CODE,C.RATE,C.HOUR,C.AMOUNT,C.AMOUNT1,C.AMOUNT2,C.AMOUNT3,C.AMOUNT4,C.AMOUNT5,P.PERIOD,P.CYCLE,P.EMPCODE,C.ID  
 )
 SELECT  
 ROWID,EMPCODE,EMPNAME,BATCHNO,PERIOD,CYCLE,PDATE,VOUCHER,DEPARTMENT_CODE,RATE,[HOUR],AMOUNT,TOTAL_ALLOW, 
 convert(decimal(18,2), 0) [CDAC]  ,convert(decimal(18,2), 0) [CPFEE],convert(decimal(18,2), 0) [CPFER],convert(decimal(18,2), 0) [SINDA],convert(decimal(18,2), 0) [MOSQ],convert(decimal(18,2), 0) [SDF],convert(decimal(18,2), 0) [EUCF],convert(decimal(18,2), 0) [CASH],convert(decimal(18,2), 0) [BANK],convert(decimal(18,2), 0) [CHEQ],convert(decimal(18,2), 0) [OTHER] 
 FROM T1 
 WHERE ROWID NOT IN (SELECT MAX(ROWID) FROM T1 TEMP WHERE T1.EMPCODE=TEMP.EMPCODE) 
 UNION 
 SELECT  
 ROWID,EMPCODE,EMPNAME,BATCHNO,PERIOD,CYCLE,PDATE,VOUCHER,DEPARTMENT_CODE,convert(decimal(18,2),RATE)RATE,convert(decimal(18,2),[HOUR])[HOUR],convert(decimal(18,2),AMOUNT)AMOUNT,convert(decimal(18,2),TOTAL_ALLOW)TOTAL_ALLOW, 
 convert(decimal(18,2),[CDAC])[CDAC]  ,convert(decimal(18,2),[CPFEE])[CPFEE],convert(decimal(18,2),[CPFER])[CPFER],convert(decimal(18,2),[SINDA])[SINDA],convert(decimal(18,2),[MOSQ])[MOSQ],convert(decimal(18,2),[SDF])[SDF],convert(decimal(18,2),[EUCF])[EUCF],convert(decimal(18,2),[CASH])[CASH],convert(decimal(18,2),[BANK])[BANK],convert(decimal(18,2),[CHEQ])[CHEQ],convert(decimal(18,2),[OTHER])[OTHER] 
 FROM T1 
 WHERE ROWID IN (SELECT MAX(ROWID) FROM T1 TEMP WHERE T1.EMPCODE=TEMP.EMPCODE) 
 ORDER BY " + obj.SORTBY + @"
 DROP TABLE " + obj.TempTableName;


            DataTable dt = new DataTable();

            psql = psql.Replace("@", dbconn.ParamSyntax);

            

            try
            {
                
                // Values bound by BindList travel in param, while every other value is already
                // part of the SQL text.
                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        public DataTable LoadTransactionListingReportByDepartment(Casual obj, DbConnect dbconn)
        {


            string fromDate = "";
            string toDate = "";
            if (obj.FROMDATE != DateTime.MinValue)
            {
                fromDate = new DateTimeOffset(DateTime.ParseExact(obj.FROMDATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                toDate = new DateTimeOffset(DateTime.ParseExact(obj.TODATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            }

            param = new Dictionary<string, object>();
            // The @TEMP column sizes set what it can hold (EMPCODE nchar(12), PAYCODE nchar(20),
            // PERIOD nchar(6), CYCLE nchar(1), DEPARTMENT_CODE nvarchar(20)), so the inserted
            // values must fit them.
            string psql = @"DECLARE @TEMP AS  TABLE (EMPCODE nchar(12) ,AMT_EE float ,AMT_ER float, PAYCODE nchar(20), 
 PERIOD nchar(6),CYCLE nchar(1),DEPARTMENT_CODE_DESC nvarchar(50),DEPARTMENT_CODE nvarchar(20)) 
 INSERT INTO @TEMP 
 SELECT  P.EMPCODE,AMT_EE,AMT_ER,PAYCODE, 
 P.PERIOD,P.CYCLE, 
 (SELECT [DESC] FROM CODE WHERE CODE = C.DEPARTMENT_CODE AND CATEGORY='DEP')DEPARTMENT_CODE_DESC,  C.DEPARTMENT_CODE 
 FROM CASUAL C,P_HTRX P,BANKTRX B  
 WHERE C.EMPCODE=P.EMPCODE 
 AND C.PERIOD=P.PERIOD  
 AND C.CYCLE=P.CYCLE  
 AND C.EMPCODE=B.EMP_NO 
 AND C.PERIOD=B.PERIOD 
 AND C.CYCLE=B.CYCLE 
 AND C.PERIOD  IN(" + obj.PERIOD + ") AND C.CYCLE IN (" + obj.CYCLE + ") ";

            if(obj.FROMDATE != DateTime.MinValue)
            {
                psql = psql + @"
 AND C.PDATE BETWEEN '" + fromDate + "' AND '" + toDate + "' ";
            }

            // The outer level also groups by HEADCOUNT, so a department whose head count differs
            // between the listed period and cycle pairs comes out as one row per distinct count.
            // XQuery and UQuery apply through the EMPLOYEE subquery on C.EMPCODE instead of a
            // join.
            psql = psql + @"
 AND C.BATCHNO IN (" + obj.BATCHNO + @") 
 AND C.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn) + @") 
 AND C.SECTION_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.SECTION_CODE, "SECTION_CODE", dbconn) + @") 
 AND (P.PAYCODE IS NOT NULL OR P.PAYCODE <> '')  
 AND (P.TRIAL_RUN <> 'T' OR P.TRIAL_RUN IS NULL)  
 AND P.PAYCODE NOT IN ('FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL', 'ANLV_CUR', 'SICKLV_CUR', 'TOTAL_BONUS', 'RESTAMT','TOTAL_GROSS_WAGE') 
 AND (AMT_EE <> 0 OR AMT_ER <> 0) 
 AND C.EMPCODE IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO<>'' " + obj.Query.XQuery + obj.Query.UQuery + @")
 SELECT DEPARTMENT_CODE_DESC,DEPARTMENT_CODE,HEADCOUNT,SUM([HOUR])HOUR,SUM(AMOUNT)AMOUNT, 
 SUM(CDAC)CDAC,SUM(CPFEE)CPFEE,SUM(CPFER)CPFER,SUM(SINDA)SINDA,SUM(MOSQ)MOSQ,SUM(SDF)SDF,SUM(EUCF)EUCF,SUM(CASH)CASH,
 SUM(BANK)BANK,SUM(CHEQ)CHEQ,SUM(OTHER)OTHER FROM ( 
 SELECT DISTINCT DEPARTMENT_CODE_DESC,DEPARTMENT_CODE, 
 (SELECT COUNT(DISTINCT C.EMPCODE) FROM CASUAL C,@TEMP T1 WHERE C.EMPCODE = T1.EMPCODE AND T1.DEPARTMENT_CODE=A.DEPARTMENT_CODE AND C.PERIOD=A.PERIOD AND C.CYCLE=A.CYCLE) HEADCOUNT,  
 (SELECT SUM([HOUR]) FROM CASUAL C WHERE C.EMPCODE IN (SELECT T1.EMPCODE FROM @TEMP T1 WHERE T1.DEPARTMENT_CODE=A.DEPARTMENT_CODE) AND C.PERIOD=A.PERIOD AND C.CYCLE=A.CYCLE) [HOUR], 
 (SELECT SUM(AMOUNT) FROM CASUAL C WHERE C.EMPCODE IN (SELECT T1.EMPCODE FROM @TEMP T1 WHERE T1.DEPARTMENT_CODE=A.DEPARTMENT_CODE) AND C.PERIOD=A.PERIOD AND C.CYCLE=A.CYCLE) AMOUNT, 
 SUM(A.[CDAC])[CDAC], 
 SUM(A.[CPFEE])[CPFEE],SUM(A.[CPFER])[CPFER],SUM(A.[SINDA])[SINDA],SUM(A.[MOSQ])[MOSQ], 
 SUM(A.[SDF])[SDF],SUM(A.[EUCF])[EUCF],SUM(A.CASH)CASH, SUM(A.BANK)BANK, SUM(A.CHEQ)CHEQ, SUM(A.OTHER)OTHER 
 FROM 
  ( 
 SELECT DISTINCT DEPARTMENT_CODE,DEPARTMENT_CODE_DESC,PERIOD,CYCLE, 
 (SELECT DISTINCT ISNULL(AMT_EE,0) FROM @TEMP T1 WHERE  T1.EMPCODE = T.EMPCODE AND T1.PAYCODE = 'CDAC' AND T1.PERIOD =T.PERIOD AND T1.CYCLE =T.CYCLE) [CDAC], 
 (SELECT DISTINCT ISNULL(AMT_EE,0) FROM @TEMP T1 WHERE T1.EMPCODE = T.EMPCODE AND T1.PAYCODE = 'CPFEMP' AND T1.PERIOD =T.PERIOD AND T1.CYCLE =T.CYCLE) [CPFEE], 
 (SELECT DISTINCT ISNULL(AMT_ER,0) FROM @TEMP T1 WHERE  T1.EMPCODE = T.EMPCODE AND T1.PAYCODE = 'CPFEMP' AND T1.PERIOD  =T.PERIOD AND T1.CYCLE = T.CYCLE) [CPFER],   
 (SELECT DISTINCT ISNULL(AMT_EE,0) FROM @TEMP T1 WHERE T1.EMPCODE = T.EMPCODE AND T1.PAYCODE = 'SINDA' AND T1.PERIOD  =T.PERIOD AND T1.CYCLE =T.CYCLE) [SINDA],  
 (SELECT DISTINCT ISNULL(AMT_EE,0) FROM @TEMP T1 WHERE T1.EMPCODE = T.EMPCODE AND T1.PAYCODE = 'MOSQ' AND T1.PERIOD  =T.PERIOD AND T1.CYCLE =T.CYCLE) [MOSQ],  
 (SELECT DISTINCT ISNULL(AMT_ER,0) FROM @TEMP T1 WHERE T1.EMPCODE = T.EMPCODE AND T1.PAYCODE = 'SDF' AND T1.PERIOD  =T.PERIOD AND T1.CYCLE =T.CYCLE) [SDF],  
 (SELECT DISTINCT ISNULL(AMT_EE,0) FROM @TEMP T1 WHERE T1.EMPCODE = T.EMPCODE AND T1.PAYCODE = 'EUCF' AND T1.PERIOD  =T.PERIOD AND T1.CYCLE =T.CYCLE) [EUCF], 
 (SELECT DISTINCT ISNULL(BANKTRX.TRAN_AMT,0) FROM BANKTRX WHERE EMP_NO = T.EMPCODE AND PERIOD  =T.PERIOD AND CYCLE =T.CYCLE AND (BANKTRX.TRAN_AMT>0 AND BANKTRX.BANK_ID ='CASH')) [CASH],  
 (SELECT DISTINCT ISNULL(BANKTRX.TRAN_AMT,0) FROM BANKTRX WHERE EMP_NO = T.EMPCODE AND PERIOD  =T.PERIOD AND CYCLE =T.CYCLE AND (BANKTRX.TRAN_AMT>0 AND BANKTRX.BANK_ID NOT IN ('CASH','CHEQ'))) [BANK], 
 (SELECT DISTINCT ISNULL(BANKTRX.TRAN_AMT,0) FROM BANKTRX WHERE EMP_NO = T.EMPCODE AND PERIOD  =T.PERIOD AND CYCLE =T.CYCLE AND (BANKTRX.TRAN_AMT>0 AND BANKTRX.BANK_ID='CHEQ')) [CHEQ], 
 (SELECT DISTINCT ISNULL(BANKTRX.TRAN_AMT,0) FROM BANKTRX WHERE EMP_NO = T.EMPCODE AND PERIOD  =T.PERIOD AND CYCLE =T.CYCLE AND (BANKTRX.TRAN_AMT<0 AND BANKTRX.BANK_ID IN('CHEQ','BANK'))) [OTHER]  
 FROM @TEMP T 
 GROUP BY DEPARTMENT_CODE,DEPARTMENT_CODE_DESC,PERIOD,CYCLE,EMPCODE 
 )A 
 GROUP BY DEPARTMENT_CODE_DESC,DEPARTMENT_CODE,PERIOD,CYCLE )B 
 GROUP BY DEPARTMENT_CODE_DESC,DEPARTMENT_CODE,HEADCOUNT 
 ORDER BY DEPARTMENT_CODE_DESC ";

            DataTable dt = new DataTable();

            // Replace rewrites every "@" in the assembled text, and here that includes the @TEMP
            // table variable name as well as the parameters.
            psql = psql.Replace("@", dbconn.ParamSyntax);

            

            try
            {
                
                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Sums head count, hours and amounts per department over the listed worker types, periods
        /// and cycles. The inner query counts distinct employees and sums values per department,
        /// period and cycle, and the outer query adds those groups together. The deduction and
        /// allowance columns are FLOAT zeros on every row, so the result has those columns holding
        /// 0. WORKERTYPE, PERIOD and CYCLE go into IN (...) as list text.
        /// </summary>
        public DataTable LoadDepartmentSummaryReport(Casual obj, DbConnect dbconn)
        {
            // param is created before the SQL so that BindList can add the department values while
            // the string is being built.
            param = new Dictionary<string, object>();
            string psql = @"  SELECT DEPARTMENT_CODE_DESC,DEPARTMENT_CODE,SUM(HEADCOUNT)HEADCOUNT,SUM([HOUR])HOUR, 
 SUM(AMOUNT)AMOUNT,SUM(TOTAL_AMOUNT)TOTAL_AMOUNT,SUM(CDAC)CDAC,SUM(CPFEE)CPFEE,SUM(CPFER)CPFER,
 SUM(SINDA)SINDA,SUM(MOSQ)MOSQ,SUM(SDF)SDF,SUM(EUCF)EUCF,SUM(ALLOW_N)ALLOW_N,SUM(ALLOW_O)ALLOW_O 
 FROM ( 
 SELECT DISTINCT (SELECT [DESC] FROM CODE WHERE CODE = C.DEPARTMENT_CODE AND CATEGORY='DEP')DEPARTMENT_CODE_DESC, C.DEPARTMENT_CODE, 
 COUNT(DISTINCT EMPCODE)AS HEADCOUNT, 
 SUM(C.[HOUR])AS [HOUR], 
 SUM(C.AMOUNT)AS AMOUNT, 
 SUM(C.TOTAL_AMOUNT) AS TOTAL_AMOUNT, 
 CONVERT (FLOAT,0)[CDAC],
 CONVERT (FLOAT,0)[CPFEE],
 CONVERT (FLOAT,0)[CPFER],
 CONVERT (FLOAT,0)[SINDA],
 CONVERT (FLOAT,0)[MOSQ],
 CONVERT (FLOAT,0)[SDF],
 CONVERT (FLOAT,0)[EUCF],
 CONVERT (FLOAT,0)ALLOW_N,
 CONVERT(FLOAT,0)ALLOW_O 
 FROM CASUAL C,EMPLOYEE  
 WHERE   
 C.EMPCODE = EMPLOYEE.EMP_NO   
 AND EMPLOYEE.WORKER_TYPE IN (" + obj.WORKERTYPE + @")  
 AND C.PERIOD  IN(" + obj.PERIOD + @")   
 AND C.CYCLE IN (" + obj.CYCLE + @")   
 AND C.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn) + @")   
 AND EMPLOYEE.EMP_NO<>''" + obj.Query.XQuery + obj.Query.UQuery + @"
 GROUP BY C.DEPARTMENT_CODE,PERIOD,CYCLE ) A 
 GROUP BY DEPARTMENT_CODE_DESC,DEPARTMENT_CODE 
 ORDER BY DEPARTMENT_CODE_DESC";

            DataTable dt = new DataTable();

            psql = psql.Replace("@", dbconn.ParamSyntax);

            

            try
            {
                
                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Returns one row per pay code among CDAC, CPFEMP, SINDA, MOSQ, SDF and EUCF, with AMT_EE
        /// and AMT_ER summed over the listed periods and cycles. Only employees with casual entries
        /// in the listed departments, periods and cycles that pass the Query filters are counted.
        /// Trial-run rows and rows where both amounts are 0 are left out.
        /// </summary>
        public DataTable LoadDepartmentSummaryReportFromP_HTRX(Casual obj, DbConnect dbconn)
        {
            param = new Dictionary<string, object>();
            string psql = @" SELECT SUM(AMT_EE) AMT_EE, SUM(AMT_ER)AMT_ER,PAYCODE FROM P_HTRX WHERE PERIOD IN(" + obj.PERIOD + ") AND CYCLE IN (" + obj.CYCLE + @")
 AND P_HTRX.EMPCODE IN 
  ( 
     SELECT EMPCODE FROM CASUAL C,EMPLOYEE WHERE C.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn) + @")
     AND PERIOD IN(" + obj.PERIOD + ") AND CYCLE IN (" + obj.CYCLE + @") 
     AND EMPLOYEE.EMP_NO<>'' " + obj.Query.XQuery + obj.Query.UQuery;

            // With ISCPFWORKERONLY equal to "T", the employee subquery also requires FUND_LEVY to
            // be CLASS1 or PR.
            if(obj.ISCPFWORKERONLY == "T")
            {
                psql = psql + @"
  AND FUND_LEVY IN ('CLASS1','PR')";
            };

            // This closes the EMPCODE subquery with the EMPLOYEE join, so the optional FUND_LEVY
            // condition has to be appended before it.
            psql = psql + @"
     AND EMP_NO = C.EMPCODE  ) ";


            psql = psql + @"
  AND (PAYCODE IS NOT NULL OR PAYCODE <> '')   
  AND (TRIAL_RUN <> 'T' OR TRIAL_RUN IS NULL)   
  AND PAYCODE NOT IN ('FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL', 'ANLV_CUR', 'SICKLV_CUR', 'TOTAL_BONUS', 'RESTAMT','TOTAL_GROSS_WAGE')  
  AND PAYCODE IN ('CDAC','CPFEMP','SINDA','MOSQ','SDF','EUCF')
  AND (AMT_EE <> 0 OR AMT_ER <> 0) 
  GROUP BY PAYCODE";

            DataTable dt = new DataTable();

            psql = psql.Replace("@", dbconn.ParamSyntax);

            

            try
            {
                
                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }
        /// <summary>
        /// Sums the five allowance amounts per department, grouped also by the IS_FUND flag of each
        /// slot's allowance code for the year of PERIOD_OBJ. Entries whose codes carry different
        /// flags give one row per flag combination, and HAVING drops combinations whose five sums
        /// add up to 0. A slot whose code has no ALLOWNCE row for that year gets a null flag, which
        /// forms a group of its own.
        /// </summary>
        public DataTable LoadAllownceWithFundType(Casual obj, DbConnect dbconn)
        {
            param = new Dictionary<string, object>();
            string psql = @"  SELECT DEPARTMENT_CODE,SUM(ISNULL(AMOUNT1,0))AMOUNT1,SUM(ISNULL(AMOUNT2,0))AMOUNT2,SUM(ISNULL(AMOUNT3,0))AMOUNT3,SUM(ISNULL(AMOUNT4,0))AMOUNT4,SUM(ISNULL(AMOUNT5,0))AMOUNT5, 
 CODE1,CODE2,CODE3,CODE4,CODE5 
 FROM ( 
 SELECT 
 C.DEPARTMENT_CODE,
 C.AMOUNT1,
 C.AMOUNT2,
 C.AMOUNT3,
 C.AMOUNT4,
 C.AMOUNT5,
 (SELECT IS_FUND FROM ALLOWNCE A WHERE A.[YEAR] = @YEAR AND A.ALLOW_CODE = C.ALLOW_CODE1)CODE1,
 (SELECT IS_FUND FROM ALLOWNCE A WHERE A.[YEAR] = @YEAR AND A.ALLOW_CODE = C.ALLOW_CODE2)CODE2,
 (SELECT IS_FUND FROM ALLOWNCE A WHERE A.[YEAR] = @YEAR AND A.ALLOW_CODE = C.ALLOW_CODE3)CODE3,
 (SELECT IS_FUND FROM ALLOWNCE A WHERE A.[YEAR] = @YEAR AND A.ALLOW_CODE = C.ALLOW_CODE4)CODE4,
 (SELECT IS_FUND FROM ALLOWNCE A WHERE A.[YEAR] = @YEAR AND A.ALLOW_CODE = C.ALLOW_CODE5)CODE5
 FROM CASUAL C, EMPLOYEE WHERE
 C.EMPCODE = EMPLOYEE.EMP_NO
 AND EMPLOYEE.WORKER_TYPE IN (" + obj.WORKERTYPE + @")
 AND C.PERIOD  IN(" + obj.PERIOD + @")
 AND C.CYCLE IN (" + obj.CYCLE + ")" +
@" AND EMPLOYEE.EMP_NO<>'' " + obj.Query.XQuery + obj.Query.UQuery +
@" AND C.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn) + "))a " +
@" GROUP BY DEPARTMENT_CODE,CODE1,CODE2,CODE3,CODE4,CODE5 
 HAVING (SUM(ISNULL(AMOUNT1,0)) + SUM(ISNULL(AMOUNT2,0))+ SUM(ISNULL(AMOUNT3,0)) +  SUM(ISNULL(AMOUNT4,0))+ SUM(ISNULL(AMOUNT5,0)))!=0 ";

            DataTable dt = new DataTable();
            // YEAR is added after the BindList calls that filled param during string building, and
            // its value is the year as text.
            param.Add(dbconn.ParamSyntax + "YEAR", obj.PERIOD_OBJ.Year.ToString());

            psql = psql.Replace("@", dbconn.ParamSyntax);

            

            try
            {
                
                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }


        /// <summary>
        /// For one period and cycle, gives per batch the number of entries (RECORD) and of distinct
        /// employees (EMPCOUNT): three entries for one employee and one for another give RECORD 4
        /// and EMPCOUNT 2. Entries without an EMPLOYEE row are not counted because of the join.
        /// </summary>
        public DataTable LoadSummaryRecordsForProcess(Casual obj, DbConnect dbconn)
        {
            string psql = @"
 SELECT BATCHNO, COUNT(EMPCODE)[RECORD], COUNT(DISTINCT EMPCODE)[EMPCOUNT] 
 FROM CASUAL,EMPLOYEE
 WHERE PERIOD = @PERIOD AND CYCLE = @CYCLE 
 AND CASUAL.EMPCODE = EMPLOYEE.EMP_NO " + obj.Query.XQuery + @"
 GROUP BY BATCHNO ORDER BY BATCHNO ";

            DataTable dt = new DataTable();
            param = new Dictionary<string, object>
            {              
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };
            psql = psql.Replace("@", dbconn.ParamSyntax);



            try
            {



                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Takes an OverTimeTrx but reads only PERIOD and CYCLE from it, and deletes every casual
        /// entry of that period and cycle whatever its batch.
        /// </summary>
        public void DeleteByPeriodAndCycle(OverTimeTrx obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM CASUAL
WHERE
PERIOD=@PERIOD AND CYCLE=@CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Deletes a period and cycle's entries only for employees that match Query.cQuery and
        /// whose worker type is not named by a set EXCLUDE_ flag.
        /// </summary>
        public void DeleteByQuery(OverTimeTrx obj, DbConnect dbconn)
        {
            // Each set flag appends its type letter plus a closing quote, a comma and an opening
            // quote, then the last three characters are cut. With contract and casual set,
            // "A','C','" becomes "A','C", which the SQL wraps as ('A','C'). With no flag set,
            // reject stays empty and the NOT IN condition is left out.
            string reject = "";
            if (obj.EXCLUDE_CONTRACT_STAFF == 'T') reject = "A','";
            if (obj.EXCLUDE_CASUAL_STAFF == 'T') reject += "C','";
            if (obj.EXCLUDE_NORMAL_STAFF == 'T') reject += "N','";
            if (reject != string.Empty) reject = reject.Substring(0, reject.Length - 3);

            // The closing parenthesis of the EMPCODE subquery comes from whichever branch is
            // taken, so each branch has to supply it.
            string sql = @"DELETE FROM CASUAL
 WHERE 
 PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMPCODE IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO <>'' " + obj.Query.cQuery + (reject != string.Empty ? @"
 AND EMPLOYEE.WORKER_TYPE NOT IN ('"+reject+"'))" : ")");
            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Copies each listed employee's COMPANY_CODE into their casual entries for one PERIOD and
        /// BATCHNO, whatever the cycle. obj.EMPCODE is a comma-separated list that is split into
        /// one parameter per code.
        /// </summary>
        public void UpdateCompanyCodeByEmpNo(Casual obj, DbConnect dbconn)
        {
            string[] empCodes = obj.EMPCODE.Split(',');
            string empParams = "";
            // Builds the comma-separated placeholder list with no comma before the first item:
            // three codes give @EMPCODE0,@EMPCODE1,@EMPCODE2, which the Replace below gives the
            // provider prefix.
            for (int i = 0; i < empCodes.Length; i++)
                empParams += (i > 0 ? "," : "") + "@EMPCODE" + i;
            string sql = @" UPDATE C SET C.COMPANYCODE = E.COMPANY_CODE 
 FROM CASUAL C 
     INNER JOIN EMPLOYEE AS E 
         ON C.EMPCODE = E.EMP_NO 
 WHERE 
 E.EMP_NO IN (" + empParams + @") AND PERIOD = @PERIOD AND BATCHNO = @BATCHNO ";


            sql = sql.Replace("@", dbconn.ParamSyntax); // replace is must for parameterised

            param = new Dictionary<string, object>
            {
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO}
            };
            // Each value is trimmed of spaces and then of single quotes, so "'E1', 'E2'" gives E1
            // and E2, and the index pairs EMPCODE0 with empCodes[0]. An empty EMPCODE still yields
            // one parameter holding an empty string.
            for (int i = 0; i < empCodes.Length; i++)
                param.Add(dbconn.ParamSyntax + "EMPCODE" + i, empCodes[i].Trim().Trim('\''));
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// For the employees listed in EMPCODE, gives name, hours, amount, CPF and SDF over the
        /// listed periods and cycles, with the same temp-table setup and teardown as
        /// LoadTransactionListingReport. CPF adds the absolute value of the CPFEMP AMT_EE sum to
        /// the AMT_ER sum, so EE -200 and ER 170 give 370. T1 also groups by pay code, so an
        /// employee can have several T1 rows, and only the one with the highest ROWID is returned.
        /// </summary>
        public DataTable LoadDataForSummaryReportOfEmployee(Casual obj, DbConnect dbconn)
        {
            string psql = @" IF OBJECT_ID('tempdb.." + obj.TempTableName + @"') IS NOT NULL 
 DROP TABLE " + obj.TempTableName;
            psql = psql + @"
 SELECT EMP_NO INTO " + obj.TempTableName + @" FROM EMPLOYEE WHERE  EMP_NO IN (" + obj.EMPCODE + ") ";
            psql = psql + @"
;WITH t1 
       AS (SELECT Row_number() 
                    OVER ( 
                      partition BY C.EMPCODE 
                      ORDER BY C.EMPCODE DESC) AS ROWID, 
                  C.EMPCODE, 
                  (SELECT EMP_NAME 
                   FROM   EMPLOYEE 
                   WHERE  EMP_NO = C.EMPCODE)  EMPNAME, 
                  Sum(C.[HOUR])                [HOUR], 
                  Sum(AMOUNT)                  AMOUNT, 
                  (SELECT ABS(Isnull(Sum(AMT_EE), 0)) 
                   FROM   P_HTRX 
                   WHERE  EMPCODE = P.EMPCODE 
                          AND PAYCODE = 'CPFEMP' 
                          AND PERIOD = P.PERIOD 
                          AND CYCLE = P.CYCLE) + 
                  (SELECT Isnull(Sum(AMT_ER), 0) 
                   FROM   P_HTRX 
                   WHERE  EMPCODE = P.EMPCODE 
                          AND PAYCODE = 'CPFEMP' 
                          AND PERIOD = P.PERIOD 
                          AND CYCLE = P.CYCLE) [CPF], 
                    (SELECT Isnull(Sum(AMT_ER), 0) 
                            FROM   P_HTRX  
                            WHERE  EMPCODE = P.EMPCODE  
                                 AND PAYCODE = 'SDF'  
                                 AND PERIOD = P.PERIOD  
                                 AND CYCLE = P.CYCLE) [SDF]  
           FROM   CASUAL C, 
                  P_HTRX P," + obj.TempTableName + @" T
           WHERE  C.EMPCODE = P.EMPCODE 
                  AND C.PERIOD = P.PERIOD 
                  AND C.CYCLE = P.CYCLE 
                  AND C.PERIOD IN( " + obj.PERIOD + @" ) 
                  AND  T.EMP_NO = C.EMPCODE 
                  AND C.CYCLE IN ( " + obj.CYCLE + @" ) 
                  AND ( P.PAYCODE IS NOT NULL 
                         OR P.PAYCODE <> '' ) 
                  AND ( P.TRIAL_RUN <> 'T' 
                         OR P.TRIAL_RUN IS NULL ) 
                  AND ( AMT_EE <> 0 
                         OR AMT_ER <> 0 ) 
           GROUP  BY C.EMPCODE, 
                     P.PERIOD, 
                     P.CYCLE, 
                     P.EMPCODE, 
                     P.PAYCODE) SELECT ROWID, 
         EMPCODE, 
         EMPNAME, 
         CONVERT(DECIMAL(18, 2), [HOUR])[HOUR], 
         CONVERT(DECIMAL(18, 2), AMOUNT)AMOUNT, 
         CPF,SDF 
  FROM   t1 
  WHERE  ROWID IN (SELECT Max(ROWID) 
         FROM   t1 TEMP 
         WHERE  T1.EMPCODE = TEMP.EMPCODE) 
 DROP TABLE " + obj.TempTableName;


            DataTable dt = new DataTable();

            

            try
            {
                
                // No parameter dictionary is passed because every value is part of the SQL text;
                // param is still cleared in finally.
                dbconn.FillTable(psql, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }


        /// <summary>
        /// Paged loader that returns a DataTable named "casual". Here RANK follows ascending ID, so
        /// RANK 1 is the lowest ID, and a page comes back from its highest RANK down: Start 1 and
        /// End 20 return the 20 lowest IDs, from rank 20 to rank 1. SORTBY sits inside the inner
        /// WHERE between the CYCLE condition and the EMPLOYEE join, so it must be a condition
        /// beginning with AND, or empty; in this query it filters rows rather than ordering them.
        /// </summary>
        public DataTable LoadAllDataByBatchNoAndRowRangeDataTable(Casual obj, RowRange range, DbConnect dbconn)
        {
            string psql = @"SELECT * FROM (SELECT 
 [EMPCODE],
  EMP_NAME EMPNAME,
 [PDATE],
 [PERIOD],
 [BATCHNO],
 CASUAL.[ID],
 [VOUCHER],
 (SELECT [DESC] FROM CODE WHERE CODE.CODE = CASUAL.DEPARTMENT_CODE AND CODE.CATEGORY = 'DEP')DEPARTMENT_CODE_DESC,
 CASUAL.[DEPARTMENT_CODE],
 [RATE],
 [HOUR],
 [AMOUNT],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE1 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE1_DESC,
 ALLOW_CODE1,
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE2 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE2_DESC,
 [ALLOW_CODE2],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE3 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE3_DESC,
 [ALLOW_CODE3],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE4 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE4_DESC,
 [ALLOW_CODE4],
 (SELECT [DESC] FROM ALLOWNCE WHERE ALLOWNCE.ALLOW_CODE = CASUAL.ALLOW_CODE5 AND ALLOWNCE.YEAR=@YEAR)ALLOW_CODE5_DESC,
 [ALLOW_CODE5],
 [AMOUNT1],
 [AMOUNT2],
 [AMOUNT3],
 [AMOUNT4],
 [AMOUNT5],
 [TOTAL_AMOUNT],
 (SELECT [DESC] FROM CODE WHERE CODE.CODE = CASUAL.SECTION_CODE AND CODE.CATEGORY = 'SEC')SECTION_CODE_DESC,
 CASUAL.[SECTION_CODE],
 [CYCLE],
 CASUAL.[COMPANYCODE], ROW_NUMBER() OVER (ORDER BY CASUAL.ID) AS RANK FROM CASUAL,EMPLOYEE WHERE BATCHNO=@BATCHNO AND PERIOD=@PERIOD AND CYCLE=@CYCLE 
" + obj.SORTBY + @"
 AND CASUAL.EMPCODE = EMPLOYEE.EMP_NO " + obj.Query.XQuery + obj.Query.UQuery + @")AS CASUAL
 WHERE RANK BETWEEN @Start AND @End ORDER BY RANK DESC,EMPCODE,ID";


            DataTable dt = new DataTable("casual");
            param = new Dictionary<string, object>
            {                
                {  dbconn.ParamSyntax + "BATCHNO", obj.BATCHNO},
                {  dbconn.ParamSyntax + "YEAR", obj.PERIOD_OBJ.Year},
                {  dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {  dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {  dbconn.ParamSyntax + "Start", range.Start},
                {  dbconn.ParamSyntax + "End", range.End} 
            };
            psql = psql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Loads one entry by ID. The numeric columns come back as 0 instead of NULL, and
        /// COMPANYNAME is the trimmed name from Companies for the entry's COMPANYCODE, or null when
        /// no company matches. An ID with no row gives an empty table.
        /// </summary>
        public DataTable LoadAllDataBybyID(int ID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string psql = @"SELECT 
 [EMPCODE], 
 [PDATE], 
 [VOUCHER], 
 [DEPARTMENT_CODE], 
 ISNULL([RATE],0)[RATE], 
 ISNULL([HOUR],0)[HOUR], 
 ISNULL([AMOUNT],0)AMOUNT, 
 [ALLOW_CODE1], 
 [ALLOW_CODE2], 
 [ALLOW_CODE3], 
 [ALLOW_CODE4], 
 [ALLOW_CODE5], 
 ISNULL([AMOUNT1],0)AMOUNT1, 
 ISNULL([AMOUNT2],0)AMOUNT2, 
 ISNULL([AMOUNT3],0)AMOUNT3, 
 ISNULL([AMOUNT4],0)AMOUNT4, 
 ISNULL([AMOUNT5],0)AMOUNT5, 
 ISNULL([TOTAL_AMOUNT],0)TOTAL_AMOUNT, 
 [SECTION_CODE], 
 [COMPANYCODE], 
 (SELECT RTRIM(COMPANYNAME) FROM Companies C WHERE C.CompanyCode= CASUAL.COMPANYCODE) COMPANYNAME 
 FROM CASUAL WHERE ID = @ID ";


            param = new Dictionary<string, object>
            {                
                {  dbconn.ParamSyntax + "ID", ID}
            };
            psql = psql.Replace("@", dbconn.ParamSyntax);



            try
            {



                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Totals amount, allowances and total amount per batch for the employees listed in
        /// EMPCODE, with the same temp-table setup and teardown as the listing report. ALLOWANCE
        /// adds the five AMOUNTn sums with NULLs counted as 0. AMOUNT and TOTAL_AMOUNT use plain
        /// SUM, which is null for a batch whose values are all null. The result table is named
        /// "dt_Report".
        /// </summary>
        public DataTable LoadTransactionGroupByBatch(Casual obj, DbConnect dbconn)
        {
            string fromDate = "";
            string toDate = "";
            if (obj.FROMDATE != DateTime.MinValue)
            {
                fromDate = new DateTimeOffset(DateTime.ParseExact(obj.FROMDATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                toDate = new DateTimeOffset(DateTime.ParseExact(obj.TODATE.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            }

            param = new Dictionary<string, object>();
            string psql = @" IF OBJECT_ID('tempdb.." + obj.TempTableName + @"') IS NOT NULL 
 DROP TABLE " + obj.TempTableName;
            // obj.EMPCODE must be list text ready for IN (...), since it is placed there as is.
            psql = psql + @"
 SELECT EMP_NO INTO " + obj.TempTableName + @" FROM EMPLOYEE WHERE  EMP_NO IN (" + obj.EMPCODE + @") 
";
            psql = psql + @" SELECT CASUAL.BATCHNO AS BATCHNO, 
 SUM (CASUAL.AMOUNT) AS AMOUNT, 
 SUM(ISNULL(CASUAL.AMOUNT1,0))+ 
 SUM(ISNULL(CASUAL.AMOUNT2,0))+ 
 SUM(ISNULL(CASUAL.AMOUNT3,0))+ 
 SUM(ISNULL(CASUAL.AMOUNT4,0))+ 
 SUM(ISNULL(CASUAL.AMOUNT5,0))  AS ALLOWANCE, 
 SUM (CASUAL.TOTAL_AMOUNT) AS TOTAL_AMOUNT 
 FROM CASUAL, EMPLOYEE," + obj.TempTableName + @" T
 WHERE CASUAL.PERIOD IN (" + obj.PERIOD + ") "
 + @"
 AND CASUAL.CYCLE IN (" + obj.CYCLE + ") "
+ @"
 AND EMPLOYEE.EMP_NO=CASUAL.EMPCODE "
+ @"
 AND EMPLOYEE.EMP_NO = T.EMP_NO ";


            // Without braces only the next statement depends on the condition, so the date filter
            // is added only when FROMDATE is set.
            if (obj.FROMDATE != DateTime.MinValue)
                psql = psql + @"
 AND CASUAL.PDATE BETWEEN '" + fromDate + "' AND '" + toDate + "' ";
            psql = psql + @"
 AND CASUAL.BATCHNO IN (" + obj.BATCHNO + ") "
+ @"
 AND CASUAL.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.DEPARTMENT_CODE, "DEPARTMENT_CODE", dbconn) + ") "
+ @"
 AND CASUAL.SECTION_CODE IN (" + MultiCurrencyDAL.BindList(param, obj.SECTION_CODE, "SECTION_CODE", dbconn) + @")
 GROUP BY BATCHNO 
 DROP TABLE " + obj.TempTableName;

            DataTable dt = new DataTable("dt_Report");
            psql = psql.Replace("@", dbconn.ParamSyntax);

            

            try
            {
                
                dbconn.FillTable(psql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }
    }
}
