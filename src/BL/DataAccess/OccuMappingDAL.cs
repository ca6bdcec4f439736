/*
 * Queries and maintains OCCU_MAP, which links codes through MAP_CODE1, MAP_CODE2 and MAP_CODE3
 * under a MAP_TYPE and also holds a period range. Each method binds its values into the shared
 * param field under keys prefixed with dbconn.ParamSyntax and rewrites the '@' placeholders in its
 * SQL to that same prefix. It then runs the statement inside dbconn.dbTrans and throws when
 * DbConnect leaves a non-blank ErrMsg. The param field is cleared after every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class OccuMappingDAL
    {
        Dictionary<string, object> param;
        public const string tablename = "OCCU_MAP";
        public OccuMappingDAL()
        { }
        /// <summary>
        /// Returns CODE/CODEDESC pairs for the codes mapped as MAP_CODE2 from obj.OccuMap.Code
        /// under the given map type. It keeps only CODE rows of obj.Category whose ISACTIVE is '1'.
        /// DISTINCT collapses repeats when several mapping rows point at the same code.
        /// </summary>
        public DataTable LoadOccupation(WageHeader obj, DbConnect dbconn)
        {

            string strQuery = @"SELECT DISTINCT MAP_CODE2 CODE, 
 [DESC]CODEDESC  
 FROM CODE,OCCU_MAP WHERE   
 CODE = MAP_CODE2 
 AND MAP_CODE1 = @MAP_CODE1 
 AND MAP_TYPE = @MAP_TYPE  
 AND CATEGORY = @CATEGORY 
 AND ISACTIVE ='1'";

            // The keys are bound before the placeholders are rewritten. The order makes no
            // difference, because both sides use the same ParamSyntax prefix.
            this.param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "MAP_CODE1", obj.OccuMap.Code },
                { dbconn.ParamSyntax + "MAP_TYPE", obj.OccuMap.mapType },
                { dbconn.ParamSyntax + "CATEGORY", obj.Category }
            };
            DataTable dbvalue = new DataTable();
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strQuery, dbconn.dbTrans, dbvalue, param);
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
            return dbvalue;
        }
        /// <summary>
        /// Returns the mapping rows whose PERIODSTART..PERIODEND range contains period.Value,
        /// inclusive at both ends.
        /// </summary>
        public DataTable GetSDFbyPeriod(Period period, DbConnect dbconn)
        {
            string strQuery = @"SELECT * FROM OCCU_MAP WHERE PERIODSTART <= @PERIOD AND PERIODEND >=  @PERIOD";
            this.param = new Dictionary<string, object>
            { 
                { dbconn.ParamSyntax + "PERIOD", period.Value },
            };
            DataTable dbvalue = new DataTable();
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strQuery, dbconn.dbTrans, dbvalue, param);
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
            return dbvalue;
        }

        /// <summary>
        /// Deletes mappings whose MAP_CODE2 is Code and whose MAP_TYPE is MapType. The MapType
        /// value is bound to the placeholder named CATEGORY.
        /// </summary>
        public void DeleteByCodeAndCategory(string Code, string MapType, DbConnect dbconn)
        {
            string strQuery = @"DELETE FROM OCCU_MAP
WHERE MAP_CODE2=@CODE AND 
[MAP_TYPE] = @CATEGORY";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "CODE", Code }
               , { dbconn.ParamSyntax + "CATEGORY", MapType }
            };
            try
            {
                dbconn.ExecuteNonQuery(strQuery, dbconn.dbTrans, param);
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
        /// Sets MAP_CODE3 on the rows matching both Code (MAP_CODE1) and Code2 (MAP_CODE2), limited
        /// to the map type written literally in the SQL. No matching row is not treated as an
        /// error.
        /// </summary>
        public void Update(OccuMap mapping, DbConnect dbconn)
        {
            string strQuery = "Update OCCU_MAP Set MAP_CODE3=@CODE3 where MAP_CODE1=@CODE1 AND MAP_CODE2=@CODE2 AND MAP_TYPE='ETT_OCU'";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "CODE3", mapping.Code3 },
               { dbconn.ParamSyntax + "CODE1", mapping.Code },
               { dbconn.ParamSyntax + "CODE2", mapping.Code2 }
            };
            try
            {
                dbconn.ExecuteNonQuery(strQuery, dbconn.dbTrans, param);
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
         /// Unlike DeleteByCodeAndCategory, this removes every row with the given MAP_CODE2,
         /// whatever its MAP_TYPE.
         /// </summary>
         public void DeleteMappingByOccupationCode(string Code, DbConnect dbconn)
        {
            string strQuery = @"DELETE FROM OCCU_MAP
WHERE MAP_CODE2=@CODE ";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "CODE", Code }
               
            };
            try
            {
                dbconn.ExecuteNonQuery(strQuery, dbconn.dbTrans, param);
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
    }
}
