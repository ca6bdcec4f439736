/*
 * Builds SQL text and runs it through the caller's DbConnect for several jobs: schema lookups in
 * information_schema, generic inserts and updates, single-column global changes, schema-only
 * template tables, and a server-side copy of rows within one table. Inserts and updates take a
 * comma-separated column list and a caret-separated value list. Before writing, they pass
 * salary-type values through GetEncryptDecryptValue when the connection's IsEncrypt is "T". Every
 * method runs on the connection's current dbTrans and treats a non-empty ErrMsg after the call as
 * a failure, raising it as an exception. The class itself keeps no per-call state; the transaction
 * and the error text live on the DbConnect passed in.
 */
using System;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using System.Collections.Generic;
using Lorrerex.eSolution.Class;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class SQLDAL
    {
        public const string tablename = "information_schema";

        /// <summary>
        /// Turns the value into text and doubles each single quote, so the result can sit inside a
        /// '...' SQL literal. For example, it's becomes it''s. A null object converts to an empty
        /// string rather than failing.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Returns the DATA_TYPE of one column of one table. Both names are escaped and placed
        /// inside quoted literals. icnt starts empty and is filled by ExecuteScalar through its ref
        /// argument.
        /// </summary>
        public string LoadDataType( string columnname ,string stablename,DbConnect dbconn  )
        {
            string icnt = "";
            string strSql = @"select data_type from information_schema.columns  where TABLE_NAME='{tablename}' and column_name='{columnname}' ";
            strSql = strSql.Replace("{columnname}", EscapeSqlValue(columnname));
            strSql = strSql.Replace("{tablename}" ,EscapeSqlValue(stablename));
            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref icnt);
                // The ErrMsg check after each DbConnect call follows the same pattern throughout
                // this class: non-empty text means the statement failed, and it becomes an
                // exception carrying that text.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                // throw e rethrows the same exception object, so the caller receives it with the
                // stack trace restarted at this line.
                throw e;
            }
            finally
            {
            }
            return icnt;
        }//end LoadDataType

        /// <summary>
        /// Deletes every row of the named table and returns an empty string on success. Any failure
        /// is rethrown, so the Msg text built in the catch never reaches the caller.
        /// </summary>
        public string cleartable(string stablename, DbConnect dbconn )
        {
            string Msg = "";
            string strSql = @" delete from  {tablename} ";
            // Spaces become underscores in the same way as in createtableifnotexists, so a name
            // such as "Pay Data" reaches the table created as Pay_Data. The name is otherwise
            // placed into the statement as given.
            stablename = stablename.Replace(" ", "_");
            strSql = strSql.Replace("{tablename}", stablename);
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                Msg += " Error:" + e.Message;
                throw e;
            }
            finally
            {
            }
            return Msg;
        }//end cleartable

        /// <summary>
        /// Creates the table only when information_schema has no table of that name. The definition
        /// is the caller's column text plus an autoid int primary key. Unlike the other methods,
        /// errors are not thrown: they come back as " Error:&lt;message&gt;", and an empty string
        /// means success. stablename is passed by ref so the caller gets back the underscored name
        /// that was actually used.
        /// </summary>
        public string createtableifnotexists(string column,ref string stablename,DbConnect dbconn )
        {           
            string Msg = "";
            string strSql = @"IF (NOT EXISTS (SELECT * FROM information_schema.TABLES WHERE TABLE_NAME = '{tablename}'))BEGIN Create TABLE {tablename} ( {column} ,autoid int not null CONSTRAINT {tablename}_pk PRIMARY KEY (autoid)) ;  END";
            try
            {
                // column must already be valid column-definition SQL. Example: column "[A]
                // varchar(10)" with stablename "Pay Data" gives Create TABLE Pay_Data ( [A]
                // varchar(10) ,autoid int not null CONSTRAINT Pay_Data_pk PRIMARY KEY (autoid)).
                strSql = strSql.Replace("{column}", column);
                stablename = stablename.Replace(" ", "_");
                // The underscore replacement runs before substitution, so both the existence check
                // and the CREATE use the same underscored name.
                strSql = strSql.Replace("{tablename}", stablename);
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                Msg += " Error:" + e.Message;
            }
            finally
            {
            }
            return Msg;
        }//end createtableifnotexists

        /// <summary>
        /// Inserts one row. columname is a comma list of columns and columnvalue is a caret list of
        /// ready-made SQL literals ending in one extra character. It returns "Inserting row:..."
        /// text, or, for FAMILY, the new identity value as text.
        /// </summary>
        public string exporttotable(string columname, string columnvalue, string stablename,DbConnect dbconn  )
        {
            string Msg = "Inserting row:" + columnvalue + "\r\n";
            string strSql = @"Insert INTO {tablename} ({columnname}) Values ({columnvalue}";
            int inwid = 0; 
            // Drops the last character, which is expected to be a trailing separator; "'A'^5^"
            // becomes "'A'^5". An empty columnvalue makes Substring throw
            // ArgumentOutOfRangeException.
            columnvalue = columnvalue.Substring(0, columnvalue.Length - 1);
            // Only EMP_PROS values are placed one at a time, so that salary-type columns can be
            // encrypted individually. The comparison is exact and case-sensitive, made before
            // spaces are replaced.
            if (stablename == "EMP_PROS")
            {
                string[] colarray = columname.Split(new char[] { ',' });
                string[] valarray = columnvalue.Split(new char[] { '^' });
                strSql= strSql.Replace("{columnname}", columname);
                // The per-value loop needs at least two columns (an upper bound above zero). With
                // a single column, the loop is skipped and the whole value string is substituted
                // below without encryption. valarray needs at least as many entries as colarray,
                // or indexing throws.
                if (colarray.Length > 0 && colarray.GetUpperBound(0) > 0)
                {
                    for (int i = 0; i < colarray.Length; i++)
                    {
                        if (dbconn.IsEncrypt == "T")
                        {
                            // Upper-casing and trimming only affect the comparison. The SQL
                            // already holds the original column text from the replace above. The
                            // names must include their square brackets to match the list.
                            colarray[i] = colarray[i].ToString().ToUpper().Trim();
                            if (colarray[i] == "[INCREMENT_AMT]" || 
                                colarray[i] == "[OLD_SALARY]"
                                || colarray[i] == "[NEW_SALARY]" || 
                                colarray[i] == "[NVC]" || 
                                colarray[i] == "[NVCACCUM]" || 
                                colarray[i] == "[NVCPERCENT]" || 
                                colarray[i] == "[AIPERCENT]" || 
                                colarray[i] == "[ANNUALINC]" ||
                                colarray[i] == "[NVCMAX]" ||
                                colarray[i] == "[EXTRA_SALARY1]" ||
                                colarray[i] == "[EXTRA_SALARY1]" ||
                                colarray[i] == "[EXTRA_SALARY2]" ||
                                colarray[i] == "[EXTRA_SALARY3]" ||
                                colarray[i] == "[EXTRA_SALARY4]" ||
                                colarray[i] == "[EXTRA_SALARY5]" ||
                                colarray[i] == "[EXTRA_SALARY6]" ||
                                colarray[i] == "[EXTRA_SALARY7]" ||
                                colarray[i] == "[EXTRA_SALARY8]" ||
                                colarray[i] == "[EXTRA_SALARY9]" ||
                                colarray[i] == "[EXTRA_SALARY10]" ||
                                colarray[i] == "[EXTRA_SALARY11]" ||
                                colarray[i] == "[EXTRA_SALARY12]" )
                            {
                                valarray[i] = GetEncryptDecryptValue(valarray[i]);
                            }
                        }
                    
                            // Each step fills the one open placeholder and, unless this is the
                            // last column, appends a new one. Columns "[A],[NEW_SALARY]" with
                            // values "'x'^'5'" give Values ('x', {columnvalue}, and then Values
                            // ('x', <encrypted '5'>.
                            strSql = strSql.Replace("{columnvalue}", valarray[i]);
                            if (i != colarray.Length-1)
                                strSql += ", {columnvalue}";
                
                    }
                    
                  

                    // After the loop no placeholders remain, so the shared replacements below
                    // change nothing further for this branch.
                    stablename = stablename.Replace(" ", "_");
                    strSql = strSql.Replace("{tablename}", stablename);
                }
            }
            else
            {
                // For every other table the carets simply become commas so the whole list drops
                // into VALUES: "'A'^5" becomes "'A',5". A caret inside a value would also turn
                // into a comma.
                columnvalue = columnvalue.Replace('^', ',');
            }
            strSql = strSql.Replace("{columnvalue}", columnvalue);
            strSql = strSql.Replace("{columnname}", columname);
            stablename = stablename.Replace(" ", "_");
            strSql = strSql.Replace("{tablename}", stablename);
            // Closes the VALUES parenthesis left open by the template.
            strSql += ")";

            // For FAMILY, a SELECT of scope_identity() is appended to the same batch.
            // ExecuteScalar then returns the identity value generated by this insert as an int
            // into inwid.
            if (stablename == "FAMILY")
                strSql += "SELECT CAST(scope_identity() AS int)";
            try
            {
                if (stablename == "FAMILY")
                {
                    dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref inwid);
                    Msg = inwid.ToString();
                }
                else
                    dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    Msg = dbconn.ErrMsg.Trim();
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch
            {
                Msg = dbconn.ErrMsg.Trim();
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            finally
            {
            }
            return Msg;
        }//end exporttotable

        /// <summary>
        /// Builds "Update T SET c1=v1, c2=v2" from the comma list of columns and the caret list of
        /// values, then adds a WHERE clause chosen by table name. keycolumn and keyvalue are
        /// parallel arrays whose required length depends on the table: 1, 2, 3 or 4 entries.
        /// </summary>
        public string exporttotableUpdate(string[] keyvalue,string[] keycolumn, string columname, string columnvalue, string stablename, DbConnect dbconn)
        {
            string Msg = "Updating row:" + columnvalue + "\r\n";
            string strSql = @"Update {tablename} SET {columnname}={columnvalue}";
            // As in exporttotable, the final character is dropped as a trailing separator before
            // splitting on carets.
            columnvalue = columnvalue.Substring(0, columnvalue.Length - 1); 
            string[] colarray = columname.Split(new char[] { ',' });
            string[] valarray = columnvalue.Split(new char[] { '^' });
            if (colarray.Length > 0)
            {
                for (int i = 0; i < colarray.Length; i++)
                {
                    // Each column name is substituted before the upper-casing below, so the SQL
                    // keeps the caller's original column text.
                    strSql = strSql.Replace("{columnname}", colarray[i]);
                    if (dbconn.IsEncrypt == "T")
                    {
                        colarray[i] = colarray[i].ToString().ToUpper().Trim();
                        if (colarray[i] == "[INCREMENT_AMT]" || colarray[i] == "[OLD_SALARY]"
                            || colarray[i] == "[NEW_SALARY]" || colarray[i] == "[NVC]" || colarray[i] == "[NVCACCUM]" ||
                            colarray[i] == "[NVCPERCENT]" || colarray[i] == "[AIPERCENT]" || colarray[i] == "[ANNUALINC]"
                            || colarray[i] == "[NVCMAX]"
                            || colarray[i] == "[EXTRA_SALARY1]" ||
                                colarray[i] == "[EXTRA_SALARY1]" ||
                                colarray[i] == "[EXTRA_SALARY2]" ||
                                colarray[i] == "[EXTRA_SALARY3]" ||
                                colarray[i] == "[EXTRA_SALARY4]" ||
                                colarray[i] == "[EXTRA_SALARY5]" ||
                                colarray[i] == "[EXTRA_SALARY6]" ||
                                colarray[i] == "[EXTRA_SALARY7]" ||
                                colarray[i] == "[EXTRA_SALARY8]" ||
                                colarray[i] == "[EXTRA_SALARY9]" ||
                                colarray[i] == "[EXTRA_SALARY10]" ||
                                colarray[i] == "[EXTRA_SALARY11]" ||
                                colarray[i] == "[EXTRA_SALARY12]")
                        {
                            valarray[i] = GetEncryptDecryptValue(valarray[i]);
                        }
                    }
                    // Fills the value and, except after the last column, appends the next
                    // name=value placeholder pair. Columns "[A],[B]" with values "1^2^" yield SET
                    // [A]=1, [B]=2.
                    strSql = strSql.Replace("{columnvalue}", valarray[i]);
                    if (i != colarray.Length - 1)
                        strSql += ", {columnname}={columnvalue}";
                }

                // Table names are compared upper-cased and trimmed. Key values are escaped inside
                // quotes, but key column names are inserted exactly as passed.
                if (stablename.ToUpper().Trim() == "EMPLOYEE" ||
                    stablename.ToUpper().Trim() == "EMP_PAYITEM_MY" ||
                    stablename.ToUpper().Trim() == "EMPMISC" ||
                    stablename.ToUpper().Trim() == "IRDX8A")
                    strSql = strSql + " where " + keycolumn[0] + " ='" + EscapeSqlValue(keyvalue[0]) + "'";
                
                // EMP_PROS and EMP_ALW are matched on four key columns, so keycolumn and keyvalue
                // each need at least four entries here.
                if (stablename.ToUpper().Trim() == "EMP_PROS" ||
                    stablename.ToUpper().Trim() == "EMP_ALW" )
                {
                    strSql = strSql + " where " + keycolumn[0] + "='" + EscapeSqlValue(keyvalue[0]) + "' AND "  + keycolumn[1] + "='" +  EscapeSqlValue(keyvalue[1]) + "' AND "
                        + keycolumn[2] + "='" + EscapeSqlValue(keyvalue[2]) + "' AND " + keycolumn[3] + "='" + EscapeSqlValue(keyvalue[3])  + "'";
                }

                // These three names are matched on three keys. FAMILY and E_FAMILY are compared
                // without Trim, so surrounding spaces prevent a match.
                if (stablename.ToUpper().Trim() == "EMPLOYMT" ||
                    stablename.ToUpper() == "FAMILY" ||
                    stablename.ToUpper() == "E_FAMILY")
                {
                    strSql = strSql + " where " + keycolumn[0] + "='" +  EscapeSqlValue(keyvalue[0]) + "' AND " + keycolumn[1] + "='" + EscapeSqlValue(keyvalue[1]) + "' AND " + keycolumn[2] + "='" + EscapeSqlValue(keyvalue[2]) +  "'";
                }

                // CODE and ALLOWNCE use two keys. For any table name not listed in these checks,
                // no WHERE clause is added and the UPDATE covers every row of the table.
                if (stablename.ToUpper().Trim() == "CODE" ||
                    stablename.ToUpper().Trim() == "ALLOWNCE")
                {
                    strSql = strSql + " where " + keycolumn[0] + "='" + EscapeSqlValue(keyvalue[0]) + "' AND " + keycolumn[1] + "='" + EscapeSqlValue(keyvalue[1]) + "'";
                }
                                
                // Spaces become underscores only after the WHERE clause has been chosen, so the
                // name checks above see the name with its spaces.
                stablename = stablename.Replace(" ", "_");
                strSql = strSql.Replace("{tablename}", stablename);
            }
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch 
            {
                // Like exporttotable, the catch replaces whatever was thrown with a new exception
                // carrying only ErrMsg.
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            finally
            {
            }
            return Msg;
        }//end exporttotableUpdate


        /// <summary>
        /// Encrypts the value only when col exactly matches one of the listed salary-type names,
        /// compared case-sensitively and without brackets. Otherwise it returns the value
        /// unchanged. Unlike GetEncryptDecryptValue, it passes the caller's IsEncrypt flag to
        /// Query.Encrypt, and its list also includes GROSS_PAY and INCREMENT_SALARY.
        /// </summary>
        protected string SetEncryption(string value, string col, string tbl, string IsEncrypt)
        {
            if (col == "NEW_SALARY" || col == "OLD_SALARY" || col == "INCREMENT_AMT" || col == "INCREMENT_SALARY" || col == "NVC" || col == "NVCACCUM" || col == "NVCPERCENT" || col == "AIPERCENT" || col == "ANNUALINC" || col == "NVCMAX"
                || col == "EXTRA_SALARY1" ||
                    col == "EXTRA_SALARY2" ||
                    col == "EXTRA_SALARY3" ||
                    col == "EXTRA_SALARY4" ||
                    col == "EXTRA_SALARY5" ||
                    col == "EXTRA_SALARY6" ||
                    col == "EXTRA_SALARY7" ||
                    col == "EXTRA_SALARY8" ||
                    col == "EXTRA_SALARY9" ||
                    col == "EXTRA_SALARY10" ||
                    col == "EXTRA_SALARY11" || col == "EXTRA_SALARY12"
                    || col == "GROSS_PAY"
                    || col == "INCREMENT_SALARY")
            {               
                return Query.Encrypt(value.ToString(), IsEncrypt);
            }
            else
                return value;
        }

        /// <summary>
        /// Returns CHARACTER_MAXIMUM_LENGTH for one column. In SQL Server this is NULL for
        /// non-character types and -1 for (max) types. The names are escaped as in LoadDataType.
        /// </summary>
        public int LoadSize(string columnname, string stablename, DbConnect dbconn)
        {
            int icnt = 0;
            string strSql = @"select CHARACTER_MAXIMUM_LENGTH from information_schema.columns  where TABLE_NAME='{tablename}' and column_name='{columnname}' ";
            strSql = strSql.Replace("{columnname}", EscapeSqlValue(columnname));
            strSql = strSql.Replace("{tablename}", EscapeSqlValue(stablename));
            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref icnt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
            }
            return icnt;
        }//end LoadSize


        /// <summary>
        /// Lists every entry in information_schema.tables, which includes views as well as base
        /// tables, sorted by name.
        /// </summary>
        public DataTable LoadTable( DbConnect dbconn)
        {
               DataTable dt = new DataTable();
                string strSql = @"select table_name from information_schema.tables order by table_name";
                try
                {
                    dbconn.FillTable(strSql, dbconn.dbTrans, dt);
                    if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
                }
                catch (System.Exception e)
                {
                    throw e;
                }
                finally
                {
                }
            return dt;
        }//end LoadTable

        /// <summary>
        /// TOP 0 returns the column layout with no rows, so the DataTable gets the table's schema
        /// but stays empty. The name passes through MiscDAL.RemoveAllKeyValue before being
        /// appended.
        /// </summary>
        public DataTable LoadEmptyTable(string tablename, DbConnect dbconn )
        {
            DataTable dt = new DataTable();
            string strSql = @"select top 0 * from " + MiscDAL.RemoveAllKeyValue(tablename);

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
            }
            return dt;
        }//end LoadEmptyTable

        /// <summary>
        /// Returns one row per column of the table: the right-trimmed name, the upper-cased type,
        /// and data_length. Because CASE mixes an int with '', SQL Server converts '' to int, so
        /// non-character columns get 0. For example, nvarchar(40) gives 40 and int gives 0. Only
        /// one table matches, so the rows come out in column-name order.
        /// </summary>
        public DataTable LoadColumn( string stablename, DbConnect dbconn )
        {
            DataTable dt = new DataTable();
            string strSql = @"select rtrim(column_name)column_name,upper(DATA_TYPE)data_type, 
 case when DATA_TYPE ='char' then CHARACTER_MAXIMUM_LENGTH 
 when DATA_TYPE ='nchar' then CHARACTER_MAXIMUM_LENGTH 
 when DATA_TYPE ='varchar' then CHARACTER_MAXIMUM_LENGTH 
 when DATA_TYPE ='nvarchar' then CHARACTER_MAXIMUM_LENGTH 
 else '' end as data_length 
 from information_schema.columns 
 where TABLE_NAME='{tablename}' order by table_name,column_name";
            strSql = strSql.Replace("{tablename}", EscapeSqlValue(stablename));
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
            }
            return dt;
        }//end LoadColumn

        /// <summary>
        /// Finds base tables that hold an employee-number style column, leaving out the tables
        /// named in the NOT IN list. Each matching column gives its own row, so a table with both
        /// EMP_NO and EMPID appears twice.
        /// </summary>
        public DataTable LoadTablesAndColumns(DbConnect dbconn)
        {
            Dictionary<string, object> cmbParameters = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try
            {
                string strSql = @"SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS 
 WHERE TABLE_NAME IN (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'
 AND TABLE_NAME NOT IN('ADDRESSES','COSTCTR','EMP_BNK','EMP_CLD','EMP_PROS','EMP_ALW','AUDITMAIN','USER_ACCESS_PROFILE'))
 AND COLUMN_NAME IN ('EMP_NO','EMPCODE','EMPNO','EMP_CODE','EMPID','EMP_ID')
 ORDER BY TABLE_NAME";
                bool b = dbconn.FillTable(strSql, dbconn.dbTrans, ref dt);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                cmbParameters = null;
            }
            return dt;
        }//end LoadTablesAndColumns

        /// <summary>
        /// Same search as LoadTablesAndColumns but over a much wider set of columns that hold
        /// employee numbers, such as supervisor, approver and audit columns. It excludes fewer
        /// tables: AUDITMAIN and USER_ACCESS_PROFILE are included here.
        /// </summary>
        public DataTable LoadTablesAndColumns2(DbConnect dbconn)
        {
            Dictionary<string, object> cmbParameters = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try
            {
                string strSql = @"SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS 
 WHERE TABLE_NAME IN (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'
 AND TABLE_NAME NOT IN('ADDRESSES','COSTCTR','EMP_BNK','EMP_CLD','EMP_PROS','EMP_ALW')) 
 AND COLUMN_NAME IN ('EMP_NO','EMPCODE','EMPNO','EMP_CODE','EMPID','EMP_ID','SUPERVISOR_CODE','SUPERVISOR_CODE2',
                      'SUPERVISOR_CODE3','SUPERVISOR_CODE4','SUP1','SUP2','SUP3','SUP4','O_SUP1','O_SUP2','O_SUP3',
                      'O_SUP4','S_SUP1','S_SUP2','S_SUP3','STIN','AUTHORISER','STIN2','STIN3','STIN_2','STIN2_2','STIN3_2',
                      'STIN_3','STIN2_3','STIN3_3','FROMWHO','TOWHO','REPORTINGTO','REQUESTEDBY','APPROVEDBY','APPROVEDBYHR',
                      'APPROVEDBYTOP','APPROVEDBYCEO','APPR_SUP_NO','APPR_SUP2_NO','APPR_SUP3_NO','APPR_SUP4_NO','APPR_SUP5_NO',
                      'APPR_SUP6_NO','SUP5','SUP6','HRLEVEL','CARDNUMBER','CURR_SUPERVISOR_CODE','CURR_STANDIN','STANDIN',
                      'HR_EMP_NO',
                      'SUP_NO','APPROVER','LINKNO','SUPERVISOR','CREATED_BY','MODIFIED_BY','APPROVED_BY','ISSUED_BY',
                      'SEND_WHO','APPLIER','APPROVER1','APPROVER2','APPROVER3','APPROVER4','APPROVER5',
                      'RETURN_TO','EVALUATE_BY','USER_ID','AMENDED_BY')
 ORDER BY TABLE_NAME";

                bool b = dbconn.FillTable(strSql, dbconn.dbTrans, ref dt);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                cmbParameters = null;
            }
            return dt;
        }//end LoadTablesAndColumns2
        /// <summary>
        /// Gets the employees for eIRAS that are to be reported for the year
        /// </summary>
        public DataTable GetIRASEmployee( DbConnect dbconn, string IRASYEAR, int Year )
        {
            DataTable dt = new DataTable();
            // Selects employees with a non-empty EMP_NO and a matching EMPMISC row. The last
            // payment date must be on or after the first day of Year, or be null or the
            // placeholder value. The IR21 flag must be '0', null or empty, and the hired date must
            // be before the first day of IRASYEAR. Year is an int and goes in directly; IRASYEAR
            // is escaped.
            string strSql =  @" SELECT RTRIM(EMPLOYEE.EMP_NO) EMP_NO 
 FROM EMPLOYEE,EMPMISC  
 WHERE EMPLOYEE.EMP_NO<>'' 
 AND EMPLOYEE.EMP_NO = EMPMISC.EMP_NO 
 AND ((LAST_PAYMENT_DATE >= '" + Year.ToString() + @"-01-01' 
 OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')) 
 AND (EMPMISC.IR21 = '0' OR EMPMISC.IR21 IS NULL OR EMPMISC.IR21 = '') 
 AND HIRED_DATE < '" + EscapeSqlValue(IRASYEAR) + "-01-01'";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, ref dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {                
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// Returns true when at least one row of TableName matches all the given equality
        /// conditions. The conditions are ANDed as SearchType='SearchParam', so
        /// [{EMP_NO,"A1"},{PERIOD,"3"}] gives WHERE EMP_NO='A1' AND PERIOD='3'.
        /// </summary>
        public bool HasRecord(DbConnect dbconn,List<Search> listObj, string TableName)
        {
            int iCnt = 0;
            bool HasRecord = false;
            string strSql = string.Empty;

            try
            {
                // With an empty list, strSql stays empty and that empty text is still passed to
                // ExecuteScalar.
                if (listObj.Count > 0)
                {
                    strSql = "SELECT COUNT (*) FROM " + TableName + " WHERE ";

                    for (int i = 0; i < listObj.Count; i++)
                    {
                        if (i == 0)
                        {
                            // Only the search values are escaped; the column taken from SearchType
                            // and TableName go into the text as they are.
                            strSql = strSql + listObj[i].SearchType.ToString().Trim() + "='" + EscapeSqlValue(listObj[i].SearchParam) + "'";
                        }
                        else
                        {
                            if (i != listObj.Count)
                            {
                                strSql = strSql + " AND " + listObj[i].SearchType.ToString().Trim() + "='" + EscapeSqlValue(listObj[i].SearchParam) + "'";
                            }
                        }
                    }
                }

                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref iCnt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }


                // Any count above zero means a match; iCnt stays 0 unless ExecuteScalar assigns
                // it.
                if (iCnt > 0)
                {
                    HasRecord = true;
                }
                else
                {
                    HasRecord = false;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return HasRecord;
        }//end HasRecord

        /// <summary>
        /// Finds base tables that contain any of the given column names, leaving out TEMP_ and
        /// eSolution tables and the two code tables. The names are bound as numbered parameters
        /// rather than written into the SQL.
        /// </summary>
        public DataTable GetTableAndColumn(List<GlobalColumnName> item,DbConnect dbconn)
        {
            Dictionary<string, object> cmbParameters;
            string Condition = "";

            DataTable dt = new DataTable();
            string strSql = @"SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS 
 WHERE TABLE_NAME IN (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE') 
 AND {Condition} 
 AND TABLE_NAME NOT LIKE 'TEMP_%' 
 AND TABLE_NAME NOT LIKE 'eSolution%'
 AND TABLE_NAME NOT IN ('CODE','CODETABLE')";
            try
            {
                cmbParameters = new Dictionary<string, object>();
                // Builds an OR group with one parameter per item. Two items give
                // "(COLUMN_NAME=@COLUMN_NAME0 OR COLUMN_NAME=@COLUMN_NAME1 ) ". The list needs at
                // least one item: when it is empty the condition is blank and the text is left
                // with two adjacent ANDs.
                for (int i = 0; i < item.Count; i++)
                {
                    if (i == 0)
                    {
                        Condition = "(";
                    }

                    Condition += "COLUMN_NAME=@COLUMN_NAME" + i ;

                    if (item.Count == (i + 1))
                    {
                        Condition += " ) ";
                    }
                    else
                    {
                        Condition += " OR ";
                    }

                    // Parameter keys are built with ParamSyntax directly, and the '@' markers in
                    // the text are swapped for ParamSyntax below, so the keys and the markers end
                    // up matching.
                    cmbParameters.Add(dbconn.ParamSyntax + "COLUMN_NAME" + i, item[i].ColumnName);

                }

                // In LIKE the underscore matches any single character, so TEMP_% also excludes
                // names such as TEMPX....
                strSql = strSql.Replace("{Condition}", Condition);
                strSql = strSql.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, cmbParameters);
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
                cmbParameters = null;
            }
            return dt;

        }

        /// <summary>
        /// Sets one column to one value for the rows whose employee-number column equals
        /// EMP_NO_VALUE. Table and column names are bracketed with any ] doubled, a null name
        /// becomes [], and both values travel as parameters.
        /// </summary>
        public void UpdateGlobalChange(GlobalChangeSchema obj, DbConnect dbconn)
        {
            string Sql = @" UPDATE [" + (obj.TABLE_NAME ?? string.Empty).Replace("]", "]]") + @"]
 SET [" + (obj.COLUMN_NAME ?? string.Empty).Replace("]", "]]") + @"] = @COLUMN_VALUE
 WHERE [" + (obj.EMP_NO_COLUMN ?? string.Empty).Replace("]", "]]") + @"] = @KEY_VALUE";
            // Every '@' in the text becomes the provider's parameter prefix, matching the
            // dictionary keys built with ParamSyntax below.
            Sql = Sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<string, object> cmbParameters = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax +  "COLUMN_VALUE", obj.COLUMN_VALUE },
                { dbconn.ParamSyntax +  "KEY_VALUE", obj.EMP_NO_VALUE }
            };
            try
            {
                dbconn.ExecuteNonQuery(Sql, dbconn.dbTrans, cmbParameters);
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
                cmbParameters = null;
            }
        }

        /// <summary>
        /// Same as the overload above, except the target column comes from ColumnName instead of
        /// obj.COLUMN_NAME.
        /// </summary>
        public void UpdateGlobalChange(GlobalChangeSchema obj, string ColumnName, DbConnect dbconn)
        {
            string Sql = @" UPDATE [" + (obj.TABLE_NAME ?? string.Empty).Replace("]", "]]") + @"]
 SET [" + (ColumnName ?? string.Empty).Replace("]", "]]") + @"] = @COLUMN_VALUE
 WHERE [" + (obj.EMP_NO_COLUMN ?? string.Empty).Replace("]", "]]") + @"] = @KEY_VALUE";
            Sql = Sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<string, object> cmbParameters = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax +  "COLUMN_VALUE", obj.COLUMN_VALUE },
                { dbconn.ParamSyntax +  "KEY_VALUE", obj.EMP_NO_VALUE }
            };
            try
            {
                dbconn.ExecuteNonQuery(Sql, dbconn.dbTrans, cmbParameters);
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
                cmbParameters = null;
            }
        }

        /// <summary>
        /// Here obj.COLUMN_VALUE is used as the mid-month percentage, and the employee is always
        /// flagged IS_SEMI_MTH='T'. The table and key column are fixed as EMPLOYEE and EMP_NO.
        /// </summary>
        public void UpdateGlobalChangeSemimonth(GlobalChangeSchema obj, DbConnect dbconn)
        {
            string Sql = @"UPDATE EMPLOYEE SET MID_MTH_PERCENT=@MID_MTH_PERCENT,IS_SEMI_MTH='T' 
 WHERE EMP_NO = @KEY_VALUE";
            Sql = Sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<string, object> cmbParameters = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax +  "MID_MTH_PERCENT", obj.COLUMN_VALUE },
                { dbconn.ParamSyntax +  "KEY_VALUE", obj.EMP_NO_VALUE }
            };
            try
            {
                dbconn.ExecuteNonQuery(Sql, dbconn.dbTrans, cmbParameters);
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
                cmbParameters = null;
            }
        }

        /// <summary>
        /// The counterpart that always resets MID_MTH_PERCENT to 0 and uses obj.COLUMN_VALUE as the
        /// IS_SEMI_MTH flag instead.
        /// </summary>
        public void UpdateGlobalChangeSemimonthIndicatory(GlobalChangeSchema obj, DbConnect dbconn)
        {
            string Sql = @"UPDATE EMPLOYEE SET MID_MTH_PERCENT=0, IS_SEMI_MTH=@IS_SEMI_MTH 
 WHERE EMP_NO = @KEY_VALUE";
            Sql = Sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<string, object> cmbParameters = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax +  "IS_SEMI_MTH", obj.COLUMN_VALUE },
                { dbconn.ParamSyntax +  "KEY_VALUE", obj.EMP_NO_VALUE }
            };
            try
            {
                dbconn.ExecuteNonQuery(Sql, dbconn.dbTrans, cmbParameters);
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
                cmbParameters = null;
            }
        }

        /// <summary>
        /// Always passes "T" to Query.Encrypt, whatever the connection's IsEncrypt setting is. The
        /// insert and update paths only call it after they have checked that IsEncrypt is "T"
        /// themselves.
        /// </summary>
        public string GetEncryptDecryptValue(string Value)
        {
            return Query.Encrypt(Value, "T");
        }

        #region Replacement For Excel Template

        /// <summary>
        /// Returns an empty DataTable shaped as the fixed P_HTRX column subset; TOP 0 means the
        /// result carries column definitions only.
        /// </summary>
        public DataTable LoadEmptyPhTrx(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSql = @"SELECT TOP 0 PERIOD,CYCLE,EMPCODE,[NO],PAYCODE,AMT_EE,AMT_ER,TRANSTYPE,BATCH_GROUP,TRIAL_RUN,DEPARTMENT,COSTCENTER,CATEGORY,DIVISION,SECTION,COMPANY,RATE,FREQUENCY FROM " + MiscDAL.RemoveAllKeyValue("P_HTRX");
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
            }
            return dt;
        }//end LoadEmptyPhTrx

        /// <summary>
        /// Returns an empty DataTable shaped as the fixed YTDEMPL column subset, built the same way
        /// as LoadEmptyPhTrx.
        /// </summary>
        public DataTable LoadEmptyYtd(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSql = @"SELECT TOP 0 EMP_CODE,PERIOD,CYCLE,CPFOWWAGE,CPFAWWAGE,EMPLOYEECPF,EMPLOYERCPF,ACTUAL_AW_PAID FROM  " + MiscDAL.RemoveAllKeyValue("YTDEMPL");
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
            }
            return dt;
        }//end LoadEmptyYtd

        #endregion

        #region Temporary Table Methods

        /// <summary>
        /// Inserts rows into a table from a select on the same table, built dynamically
        /// </summary>
        public DataTable SelectAndInsertDynamically( string Select,
            string TableName,string Conditon, string OrderBy, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            Dictionary<string, object> cmbParameters = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "TABLE_NAME", TableName },
                { dbconn.ParamSyntax + "WHERE_CONDITION", Conditon },
                { dbconn.ParamSyntax + "ORDER_BY", OrderBy },
                { dbconn.ParamSyntax + "SELECT_TEXT", Select }
            };
            // The DECLAREd names are T-SQL local variables and keep a literal '@'. Only the four
            // input values use ParamSyntax, which is why this method does no global '@'
            // replacement. @TableName is VARCHAR(50), so a longer name would be cut to 50
            // characters.
            string strSql = @"--From Input 
 DECLARE @Select VARCHAR(max) 
 DECLARE @TableName VARCHAR(50); 
 DECLARE @Condition VARCHAR(max); 
 DECLARE @OrderBy VARCHAR(max); 
 --Local Variable 
 DECLARE @COLUMN1 VARCHAR(50); 
 DECLARE @COLUMN2 VARCHAR(50); 
 DECLARE @COLUMN3 VARCHAR(50); 
 DECLARE @SQLSELECT VARCHAR(max); 
 DECLARE @SQLINSERT VARCHAR(max); 
 BEGIN 
     SET @SQLSELECT = ''; 
     SET @SQLINSERT = ''; 
 	  SET @TableName = " + dbconn.ParamSyntax + @"TABLE_NAME; 
     SET @Condition = " + dbconn.ParamSyntax + @"WHERE_CONDITION;
     SET @OrderBy = " + dbconn.ParamSyntax + @"ORDER_BY; 
     SET @Select = " + dbconn.ParamSyntax + @"SELECT_TEXT; 
     DECLARE column_cursor CURSOR FOR 
       SELECT COLUMN_NAME, 
              Upper(DATA_TYPE)         DATA_TYPE, 
              CHARACTER_MAXIMUM_LENGTH [LENGTH] 
       FROM   information_schema.COLUMNS 
       WHERE  TABLE_NAME = ''+@TableName+'' 
              AND Columnproperty(Object_id(TABLE_SCHEMA + '.' + TABLE_NAME), 
                  COLUMN_NAME, 
                      'ISIDENTITY') <> 1 
     OPEN column_cursor; 
     FETCH next FROM column_cursor INTO @COLUMN1, @COLUMN2, @COLUMN3; 
     WHILE @@FETCH_STATUS = 0 
       BEGIN 
           SET @SQLSELECT = @SQLSELECT + '[' + @COLUMN1 + ']'; 
           SET @SQLINSERT = @SQLINSERT + '[' + @COLUMN1 + ']'; 
           FETCH next FROM column_cursor INTO @COLUMN1, @COLUMN2, @COLUMN3; 
           IF ( @@FETCH_STATUS = 0 ) 
             BEGIN 
                 SET @SQLSELECT = @SQLSELECT + ', '; 
                 SET @SQLINSERT = @SQLINSERT + ', '; 
             END 
       END 
     CLOSE column_cursor; 
     DEALLOCATE column_cursor; 
     EXEC('INSERT INTO ' + @TableName + '('+@SQLINSERT+')  OUTPUT Inserted.* '+ @Select + 
     @SQLSELECT + ' FROM '+@TableName+'  WHERE '+@Condition+@OrderBy+'') 
 END  ";

            // The final statement is: INSERT INTO T(cols) OUTPUT Inserted.* <Select><cols> FROM T
            // WHERE <Condition><OrderBy>. The cols list skips identity columns, so the server
            // assigns new identity values. Select must supply the SELECT keyword, Condition must
            // not be empty because WHERE is always written, and OrderBy needs its own leading
            // space. For example, "SELECT " with "A='x'" copies the matching rows of T.
            try
            {
                // OUTPUT Inserted.* returns the newly inserted rows, including their new identity
                // values, and FillTable loads them into dt.
                dbconn.FillTable(strSql, dbconn.dbTrans, ref dt, cmbParameters);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return dt;
        }//end SelectAndInsertDynamically

        


        #endregion
    }
}
