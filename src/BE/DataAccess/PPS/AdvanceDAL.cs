/*
 * AllowanceCodeCount counts the Advance rows whose ALLW_DED_CODE equals the given allowance's
 * Code. The query runs inside the connection's current transaction and uses the connection's own
 * parameter prefix. An error reported through dbconn.ErrMsg is raised as an exception. The param
 * field is filled for each call and reset to null in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    //Class=AdvanceDAL
    /// <summary>
    /// --------------------------
    /// Created By SYSTEM TOOL 
    /// </summary>
    //--------------------------
    public class AdvanceDAL
    {
        //--------------------------
        Dictionary<string, object> param;
        public const string tablename = "Advance";

        #region Construct

        /// <summary>
        /// 返回使用该津贴代码的预支记录数目
        /// </summary>
        /// <param name="allowance"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public int AllowanceCodeCount(BO.Allowance allowance, DbConnect dbconn)
        {
            // 声明变量
            int count = 0;

            // sql 语句
            #region sql
            string mySql =
                @"Select
Count(*)
from Advance
where 
[ALLW_DED_CODE]=@ALLW_DED_CODE";
            #endregion

            #region SQL 中的 @改成必须的前缀

            // Every "@" becomes dbconn.ParamSyntax, so the placeholder matches the dictionary key
            // built below with the same prefix. If the prefix were ":", the SQL would read
            // =:ALLW_DED_CODE.
            mySql = mySql.Replace("@", dbconn.ParamSyntax);

            #endregion

            // 赋值查询参数
            #region 参数集合
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "ALLW_DED_CODE", allowance.Code}
            };
            #endregion

            // ExecuteScalar writes the scalar result into count by reference. Failures are read
            // from ErrMsg rather than caught directly, and ErrMsg is trimmed, so whitespace alone
            // does not count as an error.
            try
            {
                #region 读取数据
                {
                    // 执行查询
                    dbconn.ExecuteScalar(mySql, dbconn.dbTrans, ref count, param);

                    // 若出错则抛出异常
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        // The catch below rethrows this exception unchanged to the caller, after
                        // finally has cleared param.
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
                }
                #endregion
            }//try
            catch (Exception ex)
            {
                // 将异常抛给上一层来处理
                throw ex;
            }
            finally
            {
                // 销毁资源
                param = null;
            }

            // 返回
            return count;
        }//public int AllowanceCodeCount(BO.Allowance allowance, DbConnect dbconn)
        #endregion//Construct
    }//public class AdvanceDAL
}//namespace Lorrerex.eSolution.ePayroll.DAL
