/*
 * Reads and writes wage matrix headers in WAGE_MATRIX_H, joined to their per-tier amounts in
 * WAGE_MATRIX_D, and tenure adjustment rows in WAGE_TENURE_ADJ. Every method follows the same
 * path. It writes SQL with '@' markers and swaps each '@' for dbconn.ParamSyntax. It fills the
 * shared param field with names carrying that same prefix and runs the statement through DbConnect
 * on dbconn.dbTrans. It turns any non-blank dbconn.ErrMsg into an exception, and clears param in
 * finally. Several lookups turn each header's tier rows into one wide row with MIN_n, MID_n and
 * MAX_n columns for tiers 1 to 4.
 */
using System;
using System.Data.SqlClient;
using System.Data;

using Lorrerex.eSolution.Class;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Summary description for WageHeaderDAL
    /// </summary>
    public class WageHeaderDAL
    {
        /// <summary>
        /// Parameter set for the statement in progress. Each method builds a new dictionary here
        /// just before running, and its finally block sets it back to null, so between calls it
        /// holds nothing.
        /// </summary>
        private Dictionary<string, object> param;

        public const String tablename = "WAGE_MATRIX_H";
        public WageHeaderDAL()
        {
        }
        
        /// <summary>
        /// Returns one row per occupation mapping in OCCU_MAP with the given MAP_TYPE and
        /// MAP_CODE1, paired with any header that matches on WAGE_TYPE, EMPLOYMENT_TYPE and SCHEME.
        /// Each row carries that header's tier amounts as pivoted columns, and descriptions come
        /// from CODE rows in category obj.CodeType. obj.OccuMap must be set, because its Code and
        /// mapType are read while building the parameters.
        /// </summary>
        public DataTable GetWageDetailsByTypeAndEmploymentTypeAndScheme(WageHeader obj, DbConnect dbconn)
        {
            
            // Starts empty and is filled by DbConnect; if the query returns no rows, callers get
            // this empty table rather than null.
            DataTable tbl = new DataTable();

            // Keys carry the same prefix that the '@' markers receive below, so the names in the
            // SQL and the dictionary match whatever the provider's syntax is.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "WAGE_TYPE",obj.WAGE_TYPE},
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
                {dbconn.ParamSyntax + "MAP_CODE1",obj.OccuMap.Code},
                {dbconn.ParamSyntax + "SCHEME",obj.SCHEME},
                {dbconn.ParamSyntax + "MAP_TYPE",obj.OccuMap.mapType},
                {dbconn.ParamSyntax + "CODETYPE",obj.CodeType}

            };

            // The inner query yields one row per tier with its MIN, MID and MAX amounts, defaulted
            // to 0. UNPIVOT splits these into three rows tagged by column name, and [DESC] joins
            // that name to the tier. PIVOT then spreads them back into twelve columns. For
            // example, tier 2 with MIN_AMT 1500 becomes a row with DESC 'MIN_2' and value 1500,
            // which lands in column MIN_2. Tiers outside 1 to 4 have no column and drop out.
            // WAGE_ID stays a grouping column, so each header gets its own row.
            String sqlStr = @"SELECT * 
 FROM  
  (   
     SELECT WAGE_ID,CODE,CODEDESC,MAP_CODE3 JOBGRADE, 
     [COLUMN]+'_'+ CAST(TIER AS VARCHAR) [DESC],ISNULL(VALUE,0)VALUE  
     FROM  
     (  
         SELECT D.WAGE_ID,C.MAP_CODE2 CODE,MAP_CODE3, 
             (SELECT [DESC] FROM CODE WHERE CODE = C.MAP_CODE2 AND CATEGORY = @CODETYPE  AND ISACTIVE ='1')CODEDESC, 
             TIER,ISNULL(MIN_AMT,0) [MIN],ISNULL(MID_AMT,0) [MID],ISNULL(MAX_AMT,0) [MAX]  
             FROM OCCU_MAP C  
         LEFT JOIN [WAGE_MATRIX_H] H ON C.MAP_CODE2=H.OCCUPATION_CODE  
              AND H.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE AND SCHEME=@SCHEME  AND WAGE_TYPE=@WAGE_TYPE 
         LEFT JOIN [WAGE_MATRIX_D] D ON D.WAGE_ID=H.WAGE_ID  
             WHERE 
             C.MAP_TYPE = @MAP_TYPE 
             AND C.MAP_CODE1 = @MAP_CODE1 
     )D  
     UNPIVOT  
     (  
          VALUE FOR [COLUMN] IN(MIN,MID,MAX)  
     )P  
 ) [BASE]  
 PIVOT  
 (   
     MIN(VALUE)  
     FOR [DESC] IN 
     (MIN_1,MID_1,MAX_1,MIN_2,MID_2,MAX_2,MIN_3,MID_3,MAX_3,MIN_4,MID_4,MAX_4)  
 ) [PVT]  ORDER BY CODEDESC";
            // Replaces every '@' in the text, not only the parameter markers, so the SQL must not
            // contain '@' for any other purpose.
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            try
            {
                // Runs inside the connection's current transaction. Errors are checked through
                // ErrMsg after the call instead of relying only on an exception.
                dbconn.FillTable(sqlStr, dbconn.dbTrans, ref tbl, param);

                // A message made only of whitespace counts as no error after Trim.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                // Hands the failure to the caller; the finally block below still runs first.
                throw exErr;
            }
            finally
            {
                // Clearing here means a failed call does not leave its parameters behind for the
                // next method on this instance.
                param = null;
            }
            return tbl;
            
        }

        /// <summary>
        /// Same pivoted layout as the mapping-based lookup, but the rows come straight from the
        /// active codes in category obj.CodeType. Each code is matched to headers on
        /// OCCUPATION_CODE, with no occupation mapping involved.
        /// </summary>
        public DataTable GetWageDetailsByTypeAndEmploymentTypeAndSchemeJobGrade(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "WAGE_TYPE",obj.WAGE_TYPE},
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
                 {dbconn.ParamSyntax + "SCHEME",obj.SCHEME},
                 {dbconn.ParamSyntax + "CODETYPE",obj.CodeType}
               

            };

            // The LEFT JOINs keep every active code even when it has no header or details. The
            // ISNULL defaults keep each tier's three values non-null, so UNPIVOT, which skips
            // NULLs, does not drop them. The pivot list spells the maximum columns as Max_1 to
            // Max_4.
            String sqlStr = @"
 SELECT * 
 FROM 
 (  
select WAGE_ID,[CODEDESC],CODE,[column]+'_'+ CAST(TIER AS VARCHAR) [desc],ISNULL(value,0)value 
from 
( 
select D.WAGE_ID,C.[DESC] [CODEDESC],C.CODE,TIER,ISNULL(MIN_AMT,0) [MIN],ISNULL(MID_AMT,0) [MID],ISNULL(MAX_AMT,0) [MAX] 
from CODE C 
LEFT JOIN [WAGE_MATRIX_H] H ON C.CODE=H.OCCUPATION_CODE 
 AND WAGE_TYPE=@WAGE_TYPE 
 AND H.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE 
 AND SCHEME = @SCHEME 
LEFT JOIN [WAGE_MATRIX_D] D ON D.WAGE_ID=H.WAGE_ID 
WHERE C.CATEGORY=@CODETYPE  AND C.ISACTIVE = 1
)d 
unpivot 
( 
value for [column] in(MIN,MID,MAX) 
)p 
 )[base] 
PIVOT 
(  
Min(value) 
FOR [desc] IN 
(MIN_1,MID_1,Max_1,MIN_2,MID_2,Max_2,MIN_3,MID_3,Max_3,MIN_4,MID_4,Max_4) 
) [pvt] order by CODEDESC";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, ref tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Returns the flat, unpivoted tier rows, including the WAGE amount, for mappings of type
        /// 'ETT_OCU' under obj.OccuMap.Code. Callers therefore get one row per mapping and tier
        /// instead of one wide row per mapping.
        /// </summary>
        public DataTable GetWageDetailsByTypeAndEmploymentTypeAndSchemeHourlyToMonthly(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "WAGE_TYPE",obj.WAGE_TYPE},
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
                 {dbconn.ParamSyntax + "SCHEME",obj.SCHEME},
                 {dbconn.ParamSyntax + "CODETYPE",obj.CodeType},
                 {dbconn.ParamSyntax + "MAPCODE",obj.OccuMap.Code}
               

            };

            // MAP_TYPE is fixed in the text here rather than passed as a parameter. CODEDESC is a
            // scalar subquery, so a CODE category holding several active rows with the same code
            // would make the statement fail.
            String sqlStr = @"SELECT D.WAGE_ID,C.MAP_CODE2 CODE,MAP_CODE3,C.MAP_TYPE, 
 (SELECT [DESC] FROM CODE WHERE CODE = C.MAP_CODE2 AND CATEGORY = @CODETYPE  AND ISACTIVE ='1')CODEDESC,  
 TIER,ISNULL(MIN_AMT,0) [MIN],ISNULL(MID_AMT,0) [MID],ISNULL(MAX_AMT,0) [MAX],ISNULL(WAGE,0)[WAGE] 
 FROM OCCU_MAP C  
        LEFT JOIN [WAGE_MATRIX_H] H ON C.MAP_CODE2=H.OCCUPATION_CODE 
        AND H.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE AND WAGE_TYPE= @WAGE_TYPE AND H.SCHEME = @SCHEME 
        LEFT JOIN [WAGE_MATRIX_D] D ON D.WAGE_ID=H.WAGE_ID 
 WHERE C.MAP_CODE1 = @MAPCODE AND C.MAP_TYPE ='ETT_OCU'  order by CODEDESC ";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, ref tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Adds one header row and returns the WAGE_ID the database assigned to it. Callers can use
        /// that ID to attach WAGE_MATRIX_D tier rows.
        /// </summary>
        public int Insert(WageHeader obj, DbConnect dbconn)
        {
            // Stays 0 unless ExecuteScalar writes the new identity back through the ref argument.
            int newId = 0;
            String sqlStr = @"INSERT INTO WAGE_MATRIX_H ([EMPLOYMENT_TYPE]
 ,[SCHEME] 
 ,[OCCUPATION_CODE] 
 ,[EDUCATION_CODE] 
 ,[JOB_GRADE] 
 ,[WAGE_TYPE]) 
 VALUES(@EMPLOYMENT_TYPE,@SCHEME,@OCCUPATION_CODE,@EDUCATION_CODE,@JOB_GRADE,@WAGE_TYPE)";

             // Batching the SELECT after the INSERT makes scope_identity() report the identity
             // created by this insert in this scope. Identities produced by triggers on other
             // tables are not picked up.
             sqlStr += ";" + @"SELECT CAST(scope_identity() AS int)";
            
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
 {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
 {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE},
 {dbconn.ParamSyntax+"EDUCATION_CODE",obj.EDUCATION_CODE},
 {dbconn.ParamSyntax+"JOB_GRADE",obj.JOB_GRADE},
 {dbconn.ParamSyntax+"WAGE_TYPE",obj.WAGE_TYPE}

            };
            try
            {
                // Both statements run as one batch on the connection's current transaction, so the
                // returned ID belongs to the row just inserted.
                dbconn.ExecuteScalar(sqlStr, dbconn.dbTrans, ref newId, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return newId;
        }

        /// <summary>
        /// Overwrites all six descriptive columns of the header whose WAGE_ID matches obj.WAGE_ID.
        /// Any field left unset on obj is written as it stands, so callers must fill in the whole
        /// header. If no row has that ID, nothing changes and no error is raised here.
        /// </summary>
        public void Update(WageHeader obj, DbConnect dbconn)
        {
            String sqlStr = @"
 UPDATE WAGE_MATRIX_H
 SET  [EMPLOYMENT_TYPE]=@EMPLOYMENT_TYPE,
      [SCHEME]=@SCHEME,
      [OCCUPATION_CODE]=@OCCUPATION_CODE,
      [EDUCATION_CODE]=@EDUCATION_CODE,
      [JOB_GRADE]=@JOB_GRADE,
      [WAGE_TYPE]=@WAGE_TYPE
 WHERE  [WAGE_ID] = @WAGE_ID ";
            
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
 {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
 {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE},
 {dbconn.ParamSyntax+"EDUCATION_CODE",obj.EDUCATION_CODE},
 {dbconn.ParamSyntax+"JOB_GRADE",obj.JOB_GRADE},
 {dbconn.ParamSyntax+"WAGE_TYPE",obj.WAGE_TYPE},
 {dbconn.ParamSyntax+"WAGE_ID",obj.WAGE_ID}

            };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Removes the single header with obj.WAGE_ID. This statement touches only WAGE_MATRIX_H,
        /// not the tier rows in WAGE_MATRIX_D.
        /// </summary>
        public void DeleteByWageID(WageHeader obj, DbConnect dbconn)
        {
            String sqlStr = @"DELETE
FROM WAGE_MATRIX_H
WHERE
[WAGE_ID] = @WAGE_ID";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"WAGE_ID",obj.WAGE_ID}

            };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Removes every header for the wage type, employment type and scheme, across all
        /// occupations, education codes and job grades in one statement.
        /// </summary>
        public void DeleteByByTypeAndEmploymentTypeAndScheme(WageHeader obj, DbConnect dbconn)
        {
            String sqlStr = @"DELETE
FROM WAGE_MATRIX_H
WHERE
[WAGE_TYPE] = @WAGE_TYPE AND EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE AND SCHEME=@SCHEME";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"WAGE_TYPE",obj.WAGE_TYPE},
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME}

            };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Narrower form of the previous delete: only headers for the one occupation code within
        /// the wage type, employment type and scheme are removed.
        /// </summary>
        public void DeleteByByTypeAndEmploymentTypeAndSchemeAndOccupation(WageHeader obj, DbConnect dbconn)
        {
            String sqlStr = @"DELETE
FROM WAGE_MATRIX_H
WHERE
[WAGE_TYPE] = @WAGE_TYPE AND EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE AND SCHEME=@SCHEME AND OCCUPATION_CODE=@OCCUPATION_CODE";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"WAGE_TYPE",obj.WAGE_TYPE},
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE}

            };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
        }


        /// <summary>
        /// Returns every detail row together with its header fields, with no filter. The inner join
        /// leaves out headers that have no tier rows.
        /// </summary>
        public DataTable GetWageDataForIncrement(DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            String sqlStr = @" SELECT D.WAGE_ID,MIN_AMT,MID_AMT,MAX_AMT,H.OCCUPATION_CODE,H.EDUCATION_CODE,H.JOB_GRADE,D.TIER,H.SCHEME,H.EMPLOYMENT_TYPE,H.WAGE_TYPE 
 FROM WAGE_MATRIX_D D,WAGE_MATRIX_H H 
 WHERE D.WAGE_ID = H.WAGE_ID ";

            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, ref tbl);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                // No parameters are set in this method; this only resets whatever the field holds.
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Returns the detail rows for the headers that match the given wage type, occupation,
        /// scheme and employment type. Only the tiers mapped to the department are included; the
        /// tier numbers come from CODE.MAPCODE for the department code in category 'DEP'.
        /// </summary>
        public DataTable GetSalaryRangeByDepartmentTier(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();
            
           

            // The education filter is added only when EDUCATION_CODE is not the empty string. A
            // null value also passes that test, so null adds the filter too. The EDUCATION_CODE
            // parameter is supplied in both cases.
            String sqlStr = @"SELECT * FROM WAGE_MATRIX_D 
 WHERE WAGE_ID IN( 
  SELECT WAGE_ID FROM WAGE_MATRIX_H 
 WHERE WAGE_TYPE = @WAGE_TYPE 
 AND OCCUPATION_CODE = @OCCUPATION_CODE 
 AND SCHEME =@SCHEME 
 AND EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE " +
(obj.EDUCATION_CODE != string.Empty ? " AND EDUCATION_CODE=@EDUCATION_CODE" : "") +
                            @"
 ) 
 AND TIER IN  
 (SELECT MAPCODE FROM CODE WHERE CODE = @DEPARTMENT_CODE AND CATEGORY ='DEP') ";
            
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"WAGE_TYPE",obj.WAGE_TYPE},
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE},
             {dbconn.ParamSyntax+"DEPARTMENT_CODE",obj.DEPARTMENT},
             {dbconn.ParamSyntax+"EDUCATION_CODE",obj.EDUCATION_CODE},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME}

            };

            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, ref tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Returns the detail rows for one tier, obj.TIER, across all headers that match the
        /// scheme, employment type, occupation and wage type.
        /// </summary>
        public DataTable GetWageDataByAppraisalTier(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            String sqlStr = @" SELECT * FROM WAGE_MATRIX_D WHERE WAGE_ID IN ( 
 SELECT WAGE_ID from WAGE_MATRIX_H WHERE  
 SCHEME = @SCHEME 
 AND EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE 
 AND OCCUPATION_CODE =@OCCUPATION_CODE 
 AND WAGE_TYPE = @WAGE_TYPE 
 ) 
 AND TIER = @TIER ";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            
            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE},
             {dbconn.ParamSyntax+"WAGE_TYPE",obj.WAGE_TYPE},
             {dbconn.ParamSyntax+"TIER",obj.TIER}

            };

            try
            {
                // Uses the FillTable overload that takes the table without ref; the same DataTable
                // instance is returned to the caller.
                dbconn.FillTable(sqlStr, dbconn.dbTrans, tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Returns detail rows with their header's WAGE_TYPE for one scheme, employment type and
        /// occupation, sorted by WAGE_TYPE so rows of the same type sit together.
        /// </summary>
        public DataTable GetWageDataByOcuupationAndEmploymentAndScheme(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            String sqlStr=@" SELECT D.*,H.WAGE_TYPE FROM WAGE_MATRIX_D D, WAGE_MATRIX_H H WHERE 
 D.WAGE_ID = H.WAGE_ID 
 AND SCHEME = @SCHEME ";

 // Education code narrows the match only for employment types "SAEE" and "SATM". For any other
 // type, headers for all education codes are returned.
 if (obj.EMPLOYMENT_TYPE == "SAEE" || obj.EMPLOYMENT_TYPE == "SATM")
            sqlStr +=@"
 AND EDUCATION_CODE =@EDUCATION_CODE";

 sqlStr +=@"
 AND EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE 
 AND OCCUPATION_CODE =@OCCUPATION_CODE";

 sqlStr +=@"
 ORDER BY WAGE_TYPE ";
           
            sqlStr=sqlStr.Replace("@", dbconn.ParamSyntax);

            // EDUCATION_CODE is always supplied, even when the text above does not reference it.
            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE},
             {dbconn.ParamSyntax+"EDUCATION_CODE",obj.EDUCATION_CODE}

            };

            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Same as the lookup without job grade, but the header must also match obj.JOB_GRADE.
        /// </summary>
        public DataTable GetWageDataByOcuupationAndEmploymentAndSchemeAndJobGrade(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            String sqlStr = @" SELECT D.*,H.WAGE_TYPE FROM WAGE_MATRIX_D D, WAGE_MATRIX_H H WHERE 
 D.WAGE_ID = H.WAGE_ID 
 AND SCHEME = @SCHEME ";

            // As above, education code is applied only for "SAEE" and "SATM".
            if (obj.EMPLOYMENT_TYPE == "SAEE" || obj.EMPLOYMENT_TYPE == "SATM")
                sqlStr += @"
 AND EDUCATION_CODE =@EDUCATION_CODE";

            sqlStr += @"
 AND EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE  
 AND OCCUPATION_CODE =@OCCUPATION_CODE 
 AND JOB_GRADE = @JOB_GRADE";

            sqlStr += @"
 ORDER BY WAGE_TYPE ";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"JOB_GRADE",obj.JOB_GRADE},
             {dbconn.ParamSyntax+"EDUCATION_CODE",obj.EDUCATION_CODE},
             {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE}

            };

            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Pivoted tier amounts for every active code in category obj.CodeType, each joined to
        /// headers for one occupation, scheme, wage type and employment type. The code column it
        /// joins on depends on the employment type. JOBGRADE is taken from the matched header, so
        /// it is empty for codes with no header.
        /// </summary>
        public DataTable GetSalariedWages(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            // For "SAGA" each code is compared with the header's JOB_GRADE; for every other
            // employment type it is compared with EDUCATION_CODE. Only this choice is built into
            // the text; the values themselves go in as parameters.
            String sqlStr = @"SELECT * 
 FROM   
  (    
     SELECT WAGE_ID,CODE,CODEDESC,JOB_GRADE JOBGRADE, 
     [COLUMN]+'_'+ CAST(TIER AS VARCHAR) [DESC],ISNULL(VALUE,0)VALUE   
     FROM   
     (   
         SELECT D.WAGE_ID,CODE,[DESC] CODEDESC,TIER, h.JOB_GRADE,
		  ISNULL(MIN_AMT,0) [MIN],ISNULL(MID_AMT,0) [MID],ISNULL(MAX_AMT,0) [MAX] 
		  FROM CODE C  
		 LEFT JOIN [WAGE_MATRIX_H] H ON " + (obj.EMPLOYMENT_TYPE == "SAGA" ? "C.CODE=H.JOB_GRADE" : " C.CODE=H.EDUCATION_CODE ") + @"
              AND H.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE AND SCHEME=@SCHEME  AND WAGE_TYPE=@WAGE_TYPE AND H.OCCUPATION_CODE = @OCCUPATION_CODE  
         LEFT JOIN [WAGE_MATRIX_D] D ON D.WAGE_ID=H.WAGE_ID   
		 WHERE C.CATEGORY = @CATEGORY  AND C.ISACTIVE ='1'
     )D   
     UNPIVOT   
     (  
          VALUE FOR [COLUMN] IN(MIN,MID,MAX)   
     )P   
 ) [BASE]   
 PIVOT   
 (    
     MIN(VALUE)   
     FOR [DESC] IN  
     (MIN_1,MID_1,MAX_1,MIN_2,MID_2,MAX_2,MIN_3,MID_3,MAX_3,MIN_4,MID_4,MAX_4)   
 ) [PVT]  ORDER BY CODEDESC ";

            // The CATEGORY marker receives obj.CodeType, so the codes listed depend on what the
            // caller sets there.
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"CATEGORY",obj.CodeType},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"WAGE_TYPE",obj.WAGE_TYPE},
             {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE}

            };

            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Returns detail rows with their header fields for one employment type, occupation and
        /// scheme, covering all wage types and tiers of that combination. The WAGE_TYPE and TIER
        /// entries in the parameter set are not referenced by the statement.
        /// </summary>
        public DataTable GetWageDataForIncrement(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            String sqlStr = @" SELECT D.WAGE_ID,MIN_AMT,MID_AMT,MAX_AMT,H.OCCUPATION_CODE,H.EDUCATION_CODE,H.JOB_GRADE,D.TIER,H.SCHEME,H.EMPLOYMENT_TYPE,H.WAGE_TYPE 
 FROM WAGE_MATRIX_D D,WAGE_MATRIX_H H 
 WHERE D.WAGE_ID = H.WAGE_ID 
 AND EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE 
 AND OCCUPATION_CODE = @OCCUPATION_CODE 
 AND SCHEME = @SCHEME ";

            sqlStr =sqlStr.Replace("@",dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"WAGE_TYPE",obj.WAGE_TYPE},
             {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"TIER",obj.TIER}

            };

            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Pivoted tier amounts for mappings of type 'ETT_OCU' under obj.OccuMap.Code, matched to
        /// headers on employment type, wage type and scheme. Unlike the first lookup, the mapping
        /// type is fixed in the text.
        /// </summary>
        public DataTable GetWageQuartile(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
                {dbconn.ParamSyntax + "WAGE_TYPE",obj.WAGE_TYPE},
                {dbconn.ParamSyntax + "MAP_CODE1",obj.OccuMap.Code},
                {dbconn.ParamSyntax + "SCHEME",obj.SCHEME}

            };
            // Descriptions come from active CODE rows in the fixed category 'OCU', not from
            // obj.CodeType.
            String sqlStr = @" SELECT * 
 FROM  
  (   
     SELECT WAGE_ID,CODE,CODEDESC,MAP_CODE3 JOBGRADE,  
     [COLUMN]+'_'+ CAST(TIER AS VARCHAR) [DESC],ISNULL(VALUE,0)VALUE    
     FROM    
     (    
         SELECT D.WAGE_ID,C.MAP_CODE2 CODE,MAP_CODE3,C.MAP_TYPE,   
             (SELECT [DESC] FROM CODE WHERE CODE = C.MAP_CODE2 AND CATEGORY = 'OCU'  AND ISACTIVE ='1')CODEDESC,   
             TIER,ISNULL(MIN_AMT,0) [MIN],ISNULL(MID_AMT,0) [MID],ISNULL(MAX_AMT,0) [MAX]    
             FROM OCCU_MAP C   
         LEFT JOIN [WAGE_MATRIX_H] H ON C.MAP_CODE2=H.OCCUPATION_CODE    
              AND H.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE AND WAGE_TYPE= @WAGE_TYPE AND H.SCHEME = @SCHEME 
         LEFT JOIN [WAGE_MATRIX_D] D ON D.WAGE_ID=H.WAGE_ID    
          WHERE C.MAP_CODE1 = @MAP_CODE1 AND C.MAP_TYPE ='ETT_OCU'  
     )D    
     UNPIVOT    
     (  
          VALUE FOR [COLUMN] IN(MIN,MID,MAX)    
     )P    
 ) [BASE]    
 PIVOT    
 (     
     MIN(VALUE)    
     FOR [DESC] IN   
     (MIN_1,MID_1,MAX_1,MIN_2,MID_2,MAX_2,MIN_3,MID_3,MAX_3,MIN_4,MID_4,MAX_4)    
 ) [PVT]  ORDER BY CODEDESC  ";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, ref tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }
        /// <summary>
        /// Pivoted tier amounts for mappings of type 'RATING' under obj.OccuMap.Code, built the
        /// same way as the other pivot lookups. The row label comes from a fixed CASE list instead
        /// of the CODE table.
        /// </summary>
        public DataTable PdsRating(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
                {dbconn.ParamSyntax + "WAGE_TYPE",obj.WAGE_TYPE},
                {dbconn.ParamSyntax + "MAP_CODE1",obj.OccuMap.Code},
                {dbconn.ParamSyntax + "SCHEME",obj.SCHEME}

            };
             // Only the four listed MAP_CODE2 values get a description; any other rating code gets
             // a NULL CODEDESC, which sorts ahead of the named ones in ascending order.
             String sqlStr = @" SELECT * 
 FROM  
  (   
     SELECT WAGE_ID,CODE,CODEDESC,MAP_CODE3 JOBGRADE,  
     [COLUMN]+'_'+ CAST(TIER AS VARCHAR) [DESC],ISNULL(VALUE,0)VALUE    
     FROM    
     (    
         SELECT D.WAGE_ID,C.MAP_CODE2 CODE,MAP_CODE3,C.MAP_TYPE,   
         CASE C.MAP_CODE2 
             WHEN 'UA' THEN 'Unacceptable' 
             WHEN 'EP' THEN 'Exceptional Performance' 
             WHEN 'SP' THEN 'Significant Performance' 
             WHEN 'SIR' THEN 'Some Improvement Required Performance' 
         END AS CODEDESC, 
             TIER,ISNULL(MIN_AMT,0) [MIN],ISNULL(MID_AMT,0) [MID],ISNULL(MAX_AMT,0) [MAX]    
             FROM OCCU_MAP C   
         LEFT JOIN [WAGE_MATRIX_H] H ON C.MAP_CODE2=H.OCCUPATION_CODE    
              AND H.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE AND WAGE_TYPE= @WAGE_TYPE AND H.SCHEME = @SCHEME 
         LEFT JOIN [WAGE_MATRIX_D] D ON D.WAGE_ID=H.WAGE_ID    
          WHERE C.MAP_CODE1 = @MAP_CODE1 AND C.MAP_TYPE ='RATING'  
     )D    
     UNPIVOT    
     (  
          VALUE FOR [COLUMN] IN(MIN,MID,MAX)    
     )P    
 ) [BASE]    
 PIVOT    
 (     
     MIN(VALUE)    
     FOR [DESC] IN   
     (MIN_1,MID_1,MAX_1,MIN_2,MID_2,MAX_2,MIN_3,MID_3,MAX_3,MIN_4,MID_4,MAX_4)    
 ) [PVT]  ORDER BY CODEDESC  ";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, ref tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        /// <summary>
        /// Returns MIN_AMT and MAX_AMT for the department's tier, for headers of wage type 1 that
        /// match the scheme, employment type and occupation. Education is also matched for the two
        /// education-based employment types.
        /// </summary>
        public DataTable GetMaxAndMinByOcuupationAndEmploymentAndSchemeAndDepartment(WageHeader obj, DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            String sqlStr = @" SELECT MIN_AMT, MAX_AMT FROM WAGE_MATRIX_D D, WAGE_MATRIX_H H WHERE 
 D.WAGE_ID = H.WAGE_ID 
 AND SCHEME = @SCHEME ";

            if (obj.EMPLOYMENT_TYPE == "SAEE" || obj.EMPLOYMENT_TYPE == "SATM")
                sqlStr += @"
 AND EDUCATION_CODE =@EDUCATION_CODE";

            sqlStr += @"
 AND EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE 
 AND OCCUPATION_CODE =@OCCUPATION_CODE";
            // For "MRPE" and "MRPO" the tier is read from the department code's MAPFIELD; for
            // every other type it is read from MAPCODE.
            if (obj.EMPLOYMENT_TYPE == "MRPE" || obj.EMPLOYMENT_TYPE == "MRPO")
            {
                // The comparison uses '=', so the department lookup must yield at most one row;
                // several rows make the statement fail, and none makes it return no rows.
                sqlStr += @"
 AND TIER = (SELECT MAPFIELD FROM CODE WHERE CATEGORY ='DEP' AND CODE = @DEPARTMENT)";
            }
            else
            {
                sqlStr += @"
 AND TIER = (SELECT MAPCODE FROM CODE WHERE CATEGORY ='DEP' AND CODE = @DEPARTMENT)";
            }
            // Wage type is fixed at 1 here, so obj.WAGE_TYPE plays no part. With a single wage
            // type, the ORDER BY does not change the result.
            sqlStr += @"
 AND WAGE_TYPE = 1 ORDER BY WAGE_TYPE ";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"EMPLOYMENT_TYPE",obj.EMPLOYMENT_TYPE},
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"OCCUPATION_CODE",obj.OCCUPATION_CODE},
             {dbconn.ParamSyntax+"EDUCATION_CODE",obj.EDUCATION_CODE},
             {dbconn.ParamSyntax+"DEPARTMENT",obj.DEPARTMENT}

            };

            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }
        
        #region WTA
        /*Wage TenureAdjustment*/
        public int InsertWTA(TenureAdjustment obj, DbConnect dbconn)
        {
            // Adds a tenure adjustment row holding the three tier values for a scheme and returns
            // its new ID, using the same scope_identity batch as the header insert.
            int newId = 0;
            String sqlStr = @"INSERT INTO WAGE_TENURE_ADJ ([SCHEME]
 ,[TIER1] 
 ,[TIER2] 
 ,[TIER3] )
 VALUES(@SCHEME,@TIER1,@TIER2,@TIER3)";

            sqlStr += ";" + @"SELECT CAST(scope_identity() AS int)";
            
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"TIER1",obj.TIER1},
             {dbconn.ParamSyntax+"TIER2",obj.TIER2},
             {dbconn.ParamSyntax+"TIER3",obj.TIER3}

            };
            try
            {
                // The new ID comes back through the ref argument; it stays 0 if nothing is written
                // to it.
                dbconn.ExecuteScalar(sqlStr, dbconn.dbTrans, ref newId, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return newId;
        }

        /// <summary>
        /// Overwrites the scheme and all three tier values of the adjustment row whose ID equals
        /// obj.ID. If no row has that ID, nothing changes and no error is raised here.
        /// </summary>
        public void UpdateWTA(TenureAdjustment obj, DbConnect dbconn)
        {
            String sqlStr = @"
 UPDATE WAGE_TENURE_ADJ 
 SET  [SCHEME]=@SCHEME,
      [TIER1]=@TIER1,
      [TIER2]=@TIER2,
      [TIER3]=@TIER3
 WHERE  [ID] = @ID ";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"SCHEME",obj.SCHEME},
             {dbconn.ParamSyntax+"TIER1",obj.TIER1},
             {dbconn.ParamSyntax+"TIER2",obj.TIER2},
             {dbconn.ParamSyntax+"TIER3",obj.TIER3},
             {dbconn.ParamSyntax+"ID",obj.ID}

            };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
        }



        /// <summary>
        /// Returns every tenure adjustment row for the scheme. It returns an empty table when none
        /// exist, so callers should check the row count rather than expect exactly one.
        /// </summary>
        public DataTable LoadWTAByScheme(String Scheme,DbConnect dbconn)
        {

            DataTable tbl = new DataTable();

            String sqlStr = @" SELECT * FROM WAGE_TENURE_ADJ WHERE SCHEME=@SCHEME";

            // Same '@' replacement rule as the other statements; the parameter name keeps the
            // provider prefix to match.
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);

             param = new Dictionary<string, object>
            {
             {dbconn.ParamSyntax+"SCHEME",Scheme}
             

            };
            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, tbl, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exErr)
            {
                throw exErr;
            }
            finally
            {
                param = null;
            }
            return tbl;

        }

        #endregion WTA
    }
}
