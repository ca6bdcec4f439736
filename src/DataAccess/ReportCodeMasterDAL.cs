/*
 * Reads and writes rows of the REPORTCODE_M report-code table and of the REPORTMAIN and
 * REPORTDETAIL query definitions, all through a caller-supplied DbConnect and its current
 * transaction. Each method builds SQL text, swaps the "@" markers for the connection's parameter
 * prefix, and fills the shared param dictionary with keys that carry the same prefix. It then runs
 * the statement, a stored procedure or a fill into a DataTable. DbConnect reports failure through
 * ErrMsg, so nearly every call is followed by a check that turns a non-empty ErrMsg into an
 * exception. Allowance codes are written to the CODE column wrapped in square brackets, and
 * Delete, Update and CountByAllowanceCode wrap them the same way so their WHERE clauses match rows
 * made by Insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ReportCodeMasterDAL
    {
        /// <summary>
        /// Parameter set for the statement being built, shared by all methods on this instance.
        /// Each method that binds parameters assigns a fresh dictionary first, and most set it back
        /// to null in their finally block, so overlapping calls on one instance would share it.
        /// </summary>
        Dictionary<string, object> param;

        public ReportCodeMasterDAL()
        {
        }

        /// <summary>
        /// Name of the table this class mostly works on; the SQL strings below spell the name out
        /// themselves, so a rename has to touch both.
        /// </summary>
        public const string tablename = "REPORTCODE_M";

        /// <summary>
        /// Adds one REPORTCODE_M row for an allowance. ID comes from the caller and is not
        /// generated here. CODE stores the allowance code in brackets, while HEADER and PAYCODE
        /// store it bare; for a code A01 that gives CODE "[A01]", HEADER "A01" and PAYCODE "A01".
        /// </summary>
        public void Insert(ReportCodeMaster reportcodemaster, DbConnect dbconn)
        {

            string sSQL = "INSERT INTO REPORTCODE_M"
                            + "\r\n ([ID],[CODE],[DESCRIPTION],[HEADER],[CODETYPE],[COUNTRY],[DATATYPE],[ISUSING],[IS_SUM],[PAYCODE],[FIELDTYPE])"
                            + "\r\n Values( "
                            + "\r\n @ID,@CODE,@DESCRIPTION,@HEADER,@CODETYPE,@COUNTRY,@DATATYPE,@ISUSING,@IS_SUM,@PAYCODE,@FIELDTYPE"
                            + "\r\n ) ";

            // Turns every "@" into the provider's parameter prefix so the text matches the
            // dictionary keys built below; for a prefix ":" the marker "@CODE" becomes ":CODE".
            // Because every "@" is replaced, the text must hold no literal "@".
            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            // ISUSING and IS_SUM are always written as "1" and FIELDTYPE as "AMT_EE"; only the
            // remaining columns come from the business object. Country.Name is read through
            // Allowance, so Allowance and its Country must be set.
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"ID", reportcodemaster.ID},
                { dbconn.ParamSyntax+"CODE", "["+reportcodemaster.Allowance.Code+"]"},
                { dbconn.ParamSyntax+"DESCRIPTION", reportcodemaster.Allowance.Desc},
                { dbconn.ParamSyntax+"HEADER", reportcodemaster.Allowance.Code},
                { dbconn.ParamSyntax+"CODETYPE",reportcodemaster.CodeType},
                { dbconn.ParamSyntax+"COUNTRY",reportcodemaster.Allowance.Country.Name},
                { dbconn.ParamSyntax+"DATATYPE",reportcodemaster.DataType},
                { dbconn.ParamSyntax+"ISUSING","1"},
                { dbconn.ParamSyntax+"IS_SUM","1"},
                { dbconn.ParamSyntax+"PAYCODE",reportcodemaster.Allowance.Code},
                { dbconn.ParamSyntax+"FIELDTYPE","AMT_EE"},
            };

            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                // ExecuteNonQuery signals failure by setting ErrMsg rather than throwing, so a
                // non-empty trimmed message is raised here as an exception.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clears the shared dictionary whether or not the statement succeeded.
                param = null;
            }
        }

        /// <summary>
        /// Removes every report-code row whose CODE equals the bracketed allowance code, matching
        /// the format Insert writes.
        /// </summary>
        public void Delete(Allowance allowance, DbConnect dbconn)
        {
            string sSQL = @"DELETE FROM REPORTCODE_M WHERE CODE = @CODE";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"CODE", "["+allowance.Code+"]"},
            };

            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Changes only the description of the row that matches both the bracketed allowance code
        /// and the code type; other columns stay as they are.
        /// </summary>
        public void Update(ReportCodeMaster reportcodemaster, DbConnect dbconn)
        {
            string sSQL = @"UPDATE REPORTCODE_M SET [DESCRIPTION]=@DESC WHERE CODE=@CODE AND CODETYPE=@CODETYPE";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"CODE", "["+reportcodemaster.Allowance.Code+"]"},
                { dbconn.ParamSyntax+"DESC", reportcodemaster.Allowance.Desc},
                { dbconn.ParamSyntax+"CODETYPE",reportcodemaster.CodeType},
            };

            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns code, description and header, plus the quick-search settings, for rows with the
        /// given IsUsing flag and code type. Rows whose DataType is DATETIME are left out.
        /// </summary>
        public DataTable LoadCodeandDescriptionandHeaderbyIsUsingandCodeTypeandDatatypenotequalDateTime(ReportCodeMaster reportcodemaster, DbConnect dbconn)
        {

            // The ISNULL wrappers mean callers never see DBNull in the quick-search columns:
            // IS_QUICKSEARCH defaults to 0, and the sequence and width default to an empty string.
            string sSQL = "select Code,Description,Header,ISNULL(IS_QUICKSEARCH,0)IS_QUICKSEARCH,"
                            + "\r\nISNULL(QUICKSEARCH_SEQ,'')QUICKSEARCH_SEQ,ISNULL(QUICKSEARCH_WIDTH,'')QUICKSEARCH_WIDTH "
                            + "\r\nFROM REPORTCODE_M where IsUsing=@IsUsing and CodeType=@CodeType and DataType <> 'DATETIME'"; ;

            DataTable tbl = new DataTable();

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()   {
                { dbconn.ParamSyntax+"CodeType",reportcodemaster.CodeType},
                { dbconn.ParamSyntax+"IsUsing", reportcodemaster.IsUsing},
            };
            try
            {
                dbconn.FillTable(sSQL, dbconn.dbTrans, tbl, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return tbl;
        }

        /// <summary>
        /// Returns a table with at most one row holding the highest ID in REPORTCODE_M, or no rows
        /// when the table is empty. No parameters are bound, so neither the "@" replacement nor the
        /// param field is used.
        /// </summary>
        public DataTable GetLatestReportIDFromReportCodeMaster(DbConnect dbconn)
        {
            string sSQL = @"SELECT TOP 1 ID FROM REPORTCODE_M ORDER BY ID DESC";
            DataTable tbl = new DataTable();

            try
            {
                dbconn.FillTable(sSQL, dbconn.dbTrans, tbl);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
            return tbl;
        }

        /// <summary>
        /// Loads the REPORTCODE_M row with the given ID together with two derived columns:
        /// TABLENAME and LENGTH.
        /// </summary>
        public DataTable GetQueryExpertReportCodeM(string iExpertId, DbConnect dbconn)
        {
            param = new Dictionary<string, object>();

            // TABLENAME is EMPLOYEE for CODETYPE 'EMP' and EMPSERV for any other type. LENGTH is
            // the character length of the column named by CODE in that table, read from
            // INFORMATION_SCHEMA. It falls back to 10 when no such column exists or the column is
            // not a character type, which gives a NULL length. For example, an nvarchar(50) column
            // gives 50, while an int column gives 10.
            string strSQL = "SELECT *, (CASE WHEN M.CODETYPE='EMP' THEN 'EMPLOYEE' ELSE 'EMPSERV' END) TABLENAME, " +
                        "COALESCE((SELECT CHARACTER_MAXIMUM_LENGTH CHAR_LEN FROM INFORMATION_SCHEMA.COLUMNS " +
                        "WHERE TABLE_NAME = (CASE WHEN M.CODETYPE='EMP' THEN 'EMPLOYEE' ELSE 'EMPSERV' END) " +
                        "AND COLUMN_NAME = M.CODE), 10) [LENGTH] " +
                        "FROM REPORTCODE_M M WHERE ID = " + dbconn.GetParamSyntax() + "ID ";

            DataTable tbl = new DataTable();

            try
            {
                // The key is built with GetParamSyntax() and the text is not passed through
                // Replace, so the prefix from GetParamSyntax() must match the one already written
                // into the SQL above.
                param.Add(dbconn.GetParamSyntax() + "ID", iExpertId);

                dbconn.FillTable(strSQL, dbconn.dbTrans, tbl, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return tbl;
        }

        /// <summary>
        /// Counts the rows whose CODE equals the bracketed allowance code. A result above zero
        /// means the allowance already has a report code.
        /// </summary>
        public int CountByAllowanceCode(Allowance allowance, DbConnect dbconn)
        {
            int iCnt = 0;

            DataTable tbl = new DataTable();

            string sSQL = "SELECT COUNT(*) FROM REPORTCODE_M WHERE CODE=@CODE";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"CODE", "["+allowance.Code+"]"},
            };

            try
            {
                // ExecuteScalar writes the count into iCnt by reference; iCnt keeps its starting 0
                // unless the call assigns it.
                dbconn.ExecuteScalar(sSQL, dbconn.dbTrans, ref iCnt, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return iCnt;
        }

        /// <summary>
        /// Runs the stored procedure ReportWriter_GetReportCodeMByCodeType with the code type,
        /// header and table name. It returns the filled table, or null when the procedure call
        /// reports failure, in which case the connection's message is copied to
        /// ReportCode_M.ErrMsg. Callers therefore have to test for null, not only catch exceptions.
        /// </summary>
        public DataTable gv1DataBind(ReportCodeMaster ReportCode_M, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();

            // No SQL text is built here, so only the dictionary keys need the parameter prefix.
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"CodeType",ReportCode_M.CodeType},
                { dbconn.ParamSyntax+"Header",ReportCode_M.Header},
                { dbconn.ParamSyntax+"TableName",ReportCode_M.TableName}
            };

            try
            {
                if (!dbconn.ExecuteStoredProcedure("ReportWriter_GetReportCodeMByCodeType", ref tbl, param))
                {
                    ReportCode_M.ErrMsg = dbconn.ErrMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The error text is copied onto the business object before rethrowing, so the
                // caller can read it in either failure path.
                ReportCode_M.ErrMsg = dbconn.ErrMsg;
                throw ex;
            }
            return tbl;     // everything is fine, return dt as required
        }

        /// <summary>
        /// Returns all report-code columns for rows with the given IsUsing flag. RTRIM strips
        /// trailing spaces from each value so that comparisons and display do not carry padding.
        /// Unlike most methods here, this one leaves the param field set after the call.
        /// </summary>
        public DataTable LoadbyIsUsing(ReportCodeMaster reportcodemaster, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();

            string sSQL = @"SELECT ID, RTRIM(Code) Code, RTRIM([Description]) [Description], RTRIM(Header) Header, RTRIM(CodeType) CodeType, RTRIM(Country) Country, RTRIM(DataType) DataType, RTRIM(IsUsing) IsUsing, RTRIM(IS_SUM) IS_SUM, RTRIM(PAYCODE) PAYCODE, RTRIM(FIELDTYPE) FIELDTYPE FROM REPORTCODE_M WHERE IsUsing = @IsUsing";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"IsUsing",reportcodemaster.IsUsing},

            };
            try
            {
                dbconn.FillTable(sSQL, dbconn.dbTrans, tbl, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return tbl;
        }

        /// <summary>
        /// Builds the field list offered to the query builder for one country: rows in use with
        /// CODETYPE 'EMP' are labelled table EMPLOYEE and display EMPLOYEE, and rows in use with
        /// 'EMSV' are labelled table EMPSERV and display TRANSACTION.
        /// </summary>
        public DataTable GetQueryExpertReportCodeMbyTable(ReportCodeM obj, DbConnect dbconn)
        {
            param = new Dictionary<string, object>();
            string strSQL = "";
            // Each half computes LENGTH against its own table, with the same fallback of 10 as
            // GetQueryExpertReportCodeM. UNION drops rows that are identical across both halves.
            // Ordering by TABLENAME then CODE puts all EMPLOYEE rows before the EMPSERV rows.
            strSQL =" SELECT ID, CODE,[description] HEADER, DATATYPE,'EMPLOYEE' TABLENAME, 'EMPLOYEE' DISPLAY, DATATYPE,"+
                    " COALESCE((SELECT CHARACTER_MAXIMUM_LENGTH CHAR_LEN FROM INFORMATION_SCHEMA.COLUMNS "+
                    " WHERE TABLE_NAME = 'EMPLOYEE' AND COLUMN_NAME = M.CODE), 10) [LENGTH] "+
                    " FROM REPORTCODE_M M WHERE CODETYPE = 'EMP' AND COUNTRY = @COUNTRY AND ISUSING = '1' "+
                    " UNION "+
                    " SELECT ID, CODE,[description] HEADER, DATATYPE,'EMPSERV' TABLENAME, 'TRANSACTION' DISPLAY, DATATYPE,"+
                    " COALESCE((SELECT CHARACTER_MAXIMUM_LENGTH CHAR_LEN FROM INFORMATION_SCHEMA.COLUMNS "+
                    " WHERE TABLE_NAME = 'EMPSERV' AND COLUMN_NAME = M.CODE), 10) [LENGTH] "+
                    " FROM REPORTCODE_M M WHERE CODETYPE = 'EMSV' AND COUNTRY = @COUNTRY AND ISUSING = '1' "+
                    " ORDER BY TABLENAME, CODE";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);



            DataTable tbl = new DataTable();

            try
            {
                // Both "@COUNTRY" markers bind to this single entry. The key uses GetParamSyntax()
                // while the text was rewritten with ParamSyntax, so the two must yield the same
                // prefix.
                param.Add(dbconn.GetParamSyntax() + "COUNTRY", obj.COUNTRY);

                dbconn.FillTable(strSQL, dbconn.dbTrans, tbl, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return tbl;
        }

        /// <summary>
        /// Lists saved reports of one report type that the user may open, ordered by name. Rows
        /// with a negative REPORTID are left out.
        /// </summary>
        public DataTable GetQueryListByUserID(ReportCodeM obj,DbConnect dbconn)
        {
            param = new Dictionary<string, object>();

            // A report qualifies when it is shared, or when it is private and its USERID equals
            // either the login ID or the EMP_NO linked to that login in USER_ACCESS_PROFILE. That
            // subquery must return at most one row, or SQL Server raises an error.
            string strSQL = "SELECT RTRIM (REPORTNAME)REPORTNAME,RTRIM(REPORTDESCR)REPORTDESCR,REPORTID,ISSHARED,QUERYSTRING FROM REPORTMAIN " +
                            "WHERE REPORTTYPE = @REPORTTYPE "+
                            "AND REPORTID >= 0 " +
                            " AND (ISSHARED=1 " +
                            "OR (ISSHARED=0 AND (USERID=@USERID OR USERID=(SELECT EMP_NO FROM USER_ACCESS_PROFILE U WHERE U.USERID=@USERID)))) "+
                            "ORDER BY REPORTNAME";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            DataTable tbl = new DataTable();

            try
            {
                // Both "@USERID" markers share this one entry; the report type is read from the
                // object's REPORTYTPE property.
                param.Add(dbconn.GetParamSyntax() + "USERID", obj.USERID);
                param.Add(dbconn.GetParamSyntax() + "REPORTTYPE", obj.REPORTYTPE);

                dbconn.FillTable(strSQL, dbconn.dbTrans, tbl, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return tbl;
        }

        /// <summary>
        /// Returns the detail lines of one saved report ordered by FIELDID, adding a HEADER column
        /// with the description of each line's column.
        /// </summary>
        public DataTable GetReportDetailByReportID(ReportCodeM obj, DbConnect dbconn)
        {
            param = new Dictionary<string, object>();

            // HEADER looks the column up in REPORTCODE_M under code type EMP for EMPLOYEE lines
            // and EMSV for EMPSERV lines. For any other TABLENAME the CASE has no ELSE and yields
            // NULL. Each subquery must find at most one matching row per line.
            string strSQL = "SELECT ID, REPORTID, FIELDID, USERID, TABLENAME, LEFTFLAG, COLUMNNAME, COLUMNDESCR, " +

                        "             CASE " +
                        "             WHEN TABLENAME ='EMPLOYEE' THEN (SELECT [DESCRIPTION] FROM REPORTCODE_M WHERE CODE = COLUMNNAME AND CODETYPE ='EMP') " +
                        "             WHEN TABLENAME ='EMPSERV' THEN (SELECT [DESCRIPTION] FROM REPORTCODE_M WHERE CODE = COLUMNNAME AND CODETYPE ='EMSV') " +
                        "             END HEADER, " +
                        
                        "OPERATEFLAG, FIELDTYPE, FIELDVALUE, RIGHTFLAG, CODEFLAG, RELTYPE, WIDTH, UserSQL, CYCLE, PERIODFROM, PERIODTO," +
                        "DELFLAG,CODETYPE,USERSQL FROM REPORTDETAIL WHERE REPORTID=@REPORTID ORDER BY FIELDID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            DataTable tbl = new DataTable();

            try
            {
                param.Add(dbconn.GetParamSyntax() + "REPORTID", obj.REPORTID);
                dbconn.FillTable(strSQL, dbconn.dbTrans, tbl, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return tbl;
        }

        /// <summary>
        /// Works out the code type used for a report column. A fixed set of names is mapped
        /// directly; any other name is looked up in the CODE table. The result is an empty string
        /// when neither step finds a match.
        /// </summary>
        public string GetCodeTypeByColumnName(ReportCodeM obj, DbConnect dbconn)
        {
            string strCodeType = "";
            DataTable dtbl = new DataTable();
            param = new Dictionary<string, object>();

            // Normalises the caller's object in place, so obj.COLUMNNAME stays trimmed and
            // upper-cased after the call; for example, " pay_group " becomes "PAY_GROUP" and maps
            // to "PAYGROUP".
            obj.COLUMNNAME = obj.COLUMNNAME.Trim().ToUpper();

            // TABLENAME is compared without trimming or changing case. COMPANY maps to COMPANYCODE
            // only when the table is exactly "EMPSERV"; otherwise it falls through to the CODE
            // table lookup.
            if (obj.COLUMNNAME == "EMP_NO" || obj.COLUMNNAME == "SUPERVISORCODE" || obj.COLUMNNAME == "SUPERVISORCODE2" ||
                obj.COLUMNNAME == "SUPERVISORCODE3")
                strCodeType = "EMP_NO";
            else if (obj.COLUMNNAME == "EMP_NAME")
                strCodeType = "EMP_NAME";
            else if (obj.COLUMNNAME == "PAY_GROUP")
                strCodeType = "PAYGROUP";
            else if (obj.COLUMNNAME == "COMPANYCODE" || obj.COLUMNNAME == "COMPANY_CODE")
                strCodeType = "COMPANYCODE";
            else if (obj.COLUMNNAME == "COMPANY" && obj.TABLENAME == "EMPSERV")
                strCodeType = "COMPANYCODE";
            else if (obj.COLUMNNAME == "FUND_LEVY")
                strCodeType = "FUNDLEVY";
            else if (obj.COLUMNNAME == "BANK_ID")
                strCodeType = "BANK_ID";
            else if (obj.COLUMNNAME == "BANK_BRANCH_CODE")
                strCodeType = "BANK_BRANCH_CODE";
            else
            {
                // The column name is matched against either completion column. When several rows
                // match, the first row returned decides the category.
                string strSQL = "SELECT CATEGORY FROM CODE WHERE [CODE_COMPLETE1]= @CODE_COMPLETE1 OR [CODE_COMPLETE2]=@CODE_COMPLETE2";
                strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

                param.Add(dbconn.GetParamSyntax() + "CODE_COMPLETE1", obj.COLUMNNAME);
                param.Add(dbconn.GetParamSyntax() + "CODE_COMPLETE2", obj.COLUMNNAME);

                // This lookup runs outside any try block and leaves the param field set, so
                // DbConnect exceptions reach the caller unchanged.
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbl, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

                if (dtbl != null && dtbl.Rows.Count > 0)
                {
                    strCodeType = dtbl.Rows[0]["CATEGORY"].ToString().Trim();
                }
            }
            return strCodeType;
        }

        /// <summary>
        /// Runs one batch of four statements over every REPORTDETAIL row and every REPORTMAIN row
        /// with a blank description. It takes no parameters, so the text is not passed through
        /// Replace.
        /// </summary>
        public void FixedNewQueryExpertDataFromOldQueryExpert(DbConnect dbconn)
        {
            // The first statement resets CODETYPE from COLUMNNAME with the same fixed names as
            // GetCodeTypeByColumnName, without its COMPANY, BANK_ID and BANK_BRANCH_CODE cases.
            // Other names read CODE from CATEGORYTABLE, which gives NULL when nothing matches and
            // an error when more than one distinct code matches. The third statement must follow
            // the first, because it overwrites CODETYPE with DATETIME for DATETIME fields. The
            // last statement copies REPORTNAME into REPORTDESCR wherever the description is NULL
            // or empty.
            string sSQL = @"UPDATE REPORTDETAIL SET CODETYPE= 
                     CASE 
                     WHEN COLUMNNAME='EMP_NO'  
                       OR COLUMNNAME='SUPERVISORCODE'  
                       OR COLUMNNAME='SUPERVISORCODE2'  
                       OR COLUMNNAME='SUPERVISORCODE3'  
                       THEN 'EMP_NO'
                     WHEN COLUMNNAME='EMP_NAME'  
                       THEN 'EMP_NAME'
                     WHEN COLUMNNAME='PAY_GROUP'  
                       THEN 'PAYGROUP'
                     WHEN COLUMNNAME='COMPANYCODE' OR COLUMNNAME='COMPANY_CODE'
                       THEN 'COMPANYCODE'
                     WHEN COLUMNNAME='FUND_LEVY'
                       THEN 'FUNDLEVY'
	                 ELSE 
	                   (SELECT DISTINCT CODE FROM CATEGORYTABLE WHERE [CODE_COMPLETE1]= COLUMNNAME OR CODE_COMPLETE2=COLUMNNAME)
	                 END;
	        UPDATE REPORTDETAIL SET COLUMNDESCR = FIELDVALUE;
	        UPDATE REPORTDETAIL SET CODETYPE = 'DATETIME' WHERE FIELDTYPE = 'DATETIME';
            UPDATE REPORTMAIN SET REPORTDESCR = REPORTNAME WHERE ISNULL(REPORTDESCR,'')='';  ";


            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns the report codes in use for one code type and country, ordered by description.
        /// Each row gets a LENGTH taken from the column of the same name in the table named by
        /// obj.TABLENAME, falling back to 10 as in the other queries.
        /// </summary>
        public DataTable GetReportCodeFromReportWriter(ReportCodeM obj, DbConnect dbconn)
        {
            param = new Dictionary<string, object>();
            string strSQL = "SELECT ID, CODE, DESCRIPTION, HEADER, ISUSING, DATATYPE, " +
                            "COALESCE((SELECT CHARACTER_MAXIMUM_LENGTH CHAR_LEN FROM INFORMATION_SCHEMA.COLUMNS " +
                            "WHERE TABLE_NAME = @TABLE_NAME AND COLUMN_NAME = M.CODE), 10) [LENGTH] " +
                            "FROM REPORTCODE_M M WHERE " +
                            " CODETYPE = @CODETYPE AND " +
                            "COUNTRY=@COUNTRY " +
                            "AND M.ISUSING='1' ORDER BY [DESCRIPTION] ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
                            
            DataTable tbl = new DataTable();

            try
            {
                // TABLE_NAME only steers the length lookup; it does not filter which REPORTCODE_M
                // rows are returned.
                param.Add(dbconn.GetParamSyntax() + "TABLE_NAME", obj.TABLENAME);
                param.Add(dbconn.GetParamSyntax() + "CODETYPE", obj.CODETYPE);
                param.Add(dbconn.GetParamSyntax() + "COUNTRY", obj.COUNTRY);

                dbconn.FillTable(strSQL, dbconn.dbTrans, tbl, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return tbl;
        }

        /// <summary>
        /// Performs the same CODE table lookup as the fallback branch of GetCodeTypeByColumnName,
        /// without the fixed mappings and without trimming or upper-casing the name first. It
        /// returns the trimmed CATEGORY of the first match, or an empty string.
        /// </summary>
        public string GetCodeTypeFromCategoryTable(string ColumnName, DbConnect dbconn)
        {
            param = new Dictionary<string, object>();
            
            DataTable dtTable = new DataTable();
            string strCodeType = string.Empty;
            string strSQL = "SELECT CATEGORY FROM CODE WHERE [CODE_COMPLETE1]= @CODE_COMPLETE1 OR [CODE_COMPLETE2]=@CODE_COMPLETE2";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param.Add(dbconn.GetParamSyntax() + "CODE_COMPLETE1", ColumnName);
            param.Add(dbconn.GetParamSyntax() + "CODE_COMPLETE2", ColumnName);

            dbconn.FillTable(strSQL, dbconn.dbTrans, dtTable, param);
            if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                throw new Exception(dbconn.ErrMsg.Trim());

            if (dtTable != null && dtTable.Rows.Count > 0)
            {
                strCodeType = dtTable.Rows[0]["CATEGORY"].ToString().Trim();
            }
            return strCodeType;
        }

        /// <summary>
        /// Sets the description of one MISC report code to the Code argument, which is the new
        /// description text rather than a code. The target code is derived from the CTLFIELD of the
        /// FREEFIELD row with the given ID.
        /// </summary>
        public void UpdateFromFreeField(string Code,int ID, DbConnect dbconn)
        {
            // CTLFIELD is mapped by name: FIELDn becomes CHARn, NUMn becomes NUMERICn and BOOLn
            // becomes BOOLEANn for n from 1 to 20, and any other value is used as the code
            // unchanged. For example, CTLFIELD 'NUM3' updates the row with CODE 'NUMERIC3'. When
            // no FREEFIELD row has that ID, every subquery returns NULL, CODE = NULL matches
            // nothing, and no row changes.
            string sSQL = "UPDATE REPORTCODE_M SET [Description] = @DESCRIPTION "+
                         "WHERE CODE =  "+
                         "CASE WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD1' THEN 'CHAR1'  "+
                         "     WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD2' THEN 'CHAR2' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD3' THEN 'CHAR3' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD4' THEN 'CHAR4' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD5' THEN 'CHAR5' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD6' THEN 'CHAR6' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD7' THEN 'CHAR7' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD8' THEN 'CHAR8' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD9' THEN 'CHAR9' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD10' THEN 'CHAR10' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD11' THEN 'CHAR11' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD12' THEN 'CHAR12' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD13' THEN 'CHAR13' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD14' THEN 'CHAR14' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD15' THEN 'CHAR15' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD16' THEN 'CHAR16' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD17' THEN 'CHAR17' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD18' THEN 'CHAR18' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD19' THEN 'CHAR19' "+
                         "	 WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'FIELD20' THEN 'CHAR20' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM1' THEN 'NUMERIC1' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM2' THEN 'NUMERIC2' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM3' THEN 'NUMERIC3' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM4' THEN 'NUMERIC4' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM5' THEN 'NUMERIC5' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM6' THEN 'NUMERIC6' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM7' THEN 'NUMERIC7' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM8' THEN 'NUMERIC8' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM9' THEN 'NUMERIC9' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM10' THEN 'NUMERIC10' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM11' THEN 'NUMERIC11' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM12' THEN 'NUMERIC12' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM13' THEN 'NUMERIC13' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM14' THEN 'NUMERIC14' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM15' THEN 'NUMERIC15' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM16' THEN 'NUMERIC16' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM17' THEN 'NUMERIC17' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM18' THEN 'NUMERIC18' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM19' THEN 'NUMERIC19' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'NUM20' THEN 'NUMERIC20' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL1' THEN 'BOOLEAN1' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL2' THEN 'BOOLEAN2' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL3' THEN 'BOOLEAN3' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL4' THEN 'BOOLEAN4' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL5' THEN 'BOOLEAN5' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL6' THEN 'BOOLEAN6' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL7' THEN 'BOOLEAN7' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL8' THEN 'BOOLEAN8' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL9' THEN 'BOOLEAN9' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL10' THEN 'BOOLEAN10' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL11' THEN 'BOOLEAN11' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL12' THEN 'BOOLEAN12' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL13' THEN 'BOOLEAN13' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL14' THEN 'BOOLEAN14' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL15' THEN 'BOOLEAN15' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL16' THEN 'BOOLEAN16' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL17' THEN 'BOOLEAN17' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL18' THEN 'BOOLEAN18' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL19' THEN 'BOOLEAN19' "+
                         "	  WHEN (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) = 'BOOL20' THEN 'BOOLEAN20' "+
                         "		ELSE  "+
                         "	 (SELECT CTLFIELD FROM FREEFIELD WHERE ID = @ID) "+
                         "END "+
                         "AND CODETYPE = 'MISC'";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            // All the "@ID" markers in the CASE bind to this one entry after the "@" replacement.
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"ID", ID},
                { dbconn.ParamSyntax+"DESCRIPTION", Code},
            };

            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns every column of the report-code rows whose PAYCODE equals the given value, which
        /// may be zero rows or several.
        /// </summary>
        public DataTable GetReportCodeByPayCode(string PayCode, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();

            string sSQL = @"SELECT * FROM REPORTCODE_M WHERE PAYCODE=@PAYCODE";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"PAYCODE",PayCode},

            };
            try
            {
                dbconn.FillTable(sSQL, dbconn.dbTrans, tbl, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return tbl;
        }

        /// <summary>
        /// Rewrites CODE, DESCRIPTION, HEADER and PAYCODE of the row with obj.ID. CODE is stored
        /// exactly as given, with no brackets added, so a caller that wants the format Insert uses
        /// must supply them.
        /// </summary>
        public void UpdateByPayCode(ReportCodeM obj, DbConnect dbconn)
        {
            string sSQL = @"UPDATE REPORTCODE_M SET [CODE]=@CODE,[DESCRIPTION]=@DESC,HEADER=@HEADER,PAYCODE=@PAYCODE WHERE ID=@ID";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"CODE", obj.CODE},
                { dbconn.ParamSyntax+"DESC", obj.DESCRIPTION},
                { dbconn.ParamSyntax+"HEADER",obj.HEADER},
                { dbconn.ParamSyntax+"PAYCODE",obj.CODETYPE},
                { dbconn.ParamSyntax+"ID", obj.ID},
            };

            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Changes only PAYCODE on the row with obj.ID; as in UpdateByPayCode, the value is taken
        /// from obj.CODETYPE.
        /// </summary>
        public void UpdateByPayCodeOnly(ReportCodeM obj, DbConnect dbconn)
        {
            string sSQL = @"UPDATE REPORTCODE_M SET PAYCODE=@PAYCODE WHERE ID=@ID";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax+"PAYCODE",obj.CODETYPE},
                { dbconn.ParamSyntax+"ID", obj.ID},
            };

            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
