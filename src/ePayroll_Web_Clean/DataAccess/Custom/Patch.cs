/*
 * Reads and sets the version number stored in the Patch table for one company token, which both
 * methods take from patch.License. Both match only rows whose Enabled column equals 'True', so a
 * disabled row is neither returned nor updated.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.CLS;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PatchDAL
    {
       
        Dictionary<String, Object> param;
        public const string tablename = "Patch";
       


        public PatchDAL()
        {

        }


        /// <summary>
        /// Returns CurrentVersion of the enabled row whose CompanyToken equals patch.License, read
        /// through ExecuteScalar into objReturn.
        /// </summary>
        public string LoadVersionByToken(Patch patch,DbConnect dbconn)
        {
            String strSql = "";
                        strSql += "SELECT";
                        strSql += "\r\nCurrentVersion";
                        strSql += "\r\nFROM Patch";
                        strSql += "\r\nWHERE";
                        strSql += "\r\nCompanyToken=@CompanyToken";
                        strSql += "\r\nand";
                        strSql += "\r\nEnabled='True'";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "CompanyToken",patch.License}
            };

            string objReturn="";
            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref objReturn, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return objReturn;
        }

        /// <summary>
        /// Sets CurrentVersion to patch.CurrentVersion and lastupdatedate to the database server's
        /// current time for every enabled row with the token. If one token has several enabled
        /// rows, all of them are changed together.
        /// </summary>
        public void Update(Patch patch, DbConnect dbconn)
        {

            
                String strSql = "Update Patch";
                strSql += "\r\n Set";
                strSql += "\r\n[CurrentVersion]=@CurrentVersion" +
                            ",lastupdatedate=getdate()";
                strSql += "\r\nWHERE";
                strSql += "\r\nCompanyToken=@CompanyToken";
                strSql += "\r\nand";
                strSql += "\r\nEnabled='True'";
            // As in LoadVersionByToken, the placeholders get the same ParamSyntax prefix as the
            // keys in param below.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<String, Object>
                {
                {dbconn.ParamSyntax + "CurrentVersion",patch.CurrentVersion},
                  {dbconn.ParamSyntax + "CompanyToken",patch.License}
                };

            try
            {

                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
