/*
 * Reads and writes employee bank-account rows in the EMP_BNK table through a caller-supplied
 * DbConnect, which supplies the parameter prefix, the current transaction and an error message.
 * Every method follows the same path: it builds a SQL string with '@' markers, swaps each '@' for
 * dbconn.ParamSyntax, fills a name-to-value dictionary whose keys use the same prefix, runs the
 * statement, and turns a non-empty dbconn.ErrMsg into an exception. Reads come back as counts, a
 * DataTable, or an IDataReader over an in-memory DataTable. Writes cover full-row inserts and
 * updates, grid edits of amount and percent, deletes, and bulk resets that move an employee's
 * default split to one bank row. Nearly every method stores its parameters in the shared param
 * field and sets it to null in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no connection or transaction of its own; each call uses whatever transaction
    /// dbconn.dbTrans holds, so several calls can share one commit or rollback.
    /// </summary>
    public class EmployeeBankDAL
    {
        /// <summary>
        /// Scratch parameter set reassigned by most methods and nulled in their finally blocks, so
        /// it holds nothing between calls; GetEmployeePercentIsNotEqual100 uses a local of the same
        /// name and leaves this field untouched.
        /// </summary>
        private Dictionary<string, object> param;
        /// <summary>
        /// The SQL strings below spell out EMP_BNK themselves and do not read this constant.
        /// </summary>
        public const string tablename = "EMP_BNK";

        public EmployeeBankDAL()
        {

        }

        /// <summary>
        /// Adds a minimal row with bank, branch, currency, amount, percent and the delete and
        /// default flags, taking BANK_ID from bank.ID rather than Bank_ID. It returns 0 whenever it
        /// returns normally; any database or ErrMsg failure leaves as an exception.
        /// </summary>
        public int InsertDefaultEmpBank(Bank bank, DbConnect dbconn)
        {
            int Chk = 0;
            string strSql = @"INSERT INTO EMP_BNK
(
[BANK_ID],
[BANK_BRANCH],
[MULTI_CURR_FLAG],
[CURR_CODE],
[EMP_NO],
[AMOUNT],
[PERCENT_],
[IS_DELETE],
[IS_DEFAULT]
)
Values
(
@BANK_ID,
@BANK_BRANCH,
@MULTI_CURR_FLAG,
@CURR_CODE,
@EMP_NO,
@AMOUNT,
@PERCENT_,
@IS_DELETE,
@IS_DEFAULT
)";
            // Every '@' in the text becomes the provider's prefix, so the SQL must contain no '@'
            // other than parameter markers, and the dictionary keys below are built with the same
            // prefix so the names match.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            // CurrencyCode and Employee are dereferenced here, so both must be set on the Bank
            // before the call or building the dictionary fails before any SQL runs.
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "BANK_ID",  bank.ID  },
                { dbconn.ParamSyntax + "BANK_BRANCH",  bank.Bank_Branch  },
                { dbconn.ParamSyntax + "MULTI_CURR_FLAG",  bank.Multi_Curr_Flag  },
                { dbconn.ParamSyntax + "CURR_CODE",  bank.CurrencyCode.Value  },
                { dbconn.ParamSyntax + "EMP_NO", bank.Employee.No },
                { dbconn.ParamSyntax + "AMOUNT",  bank.Amount  },
                { dbconn.ParamSyntax + "PERCENT_",  bank.Percent_  },
                { dbconn.ParamSyntax + "IS_DELETE",  bank.Is_Delete  },
                { dbconn.ParamSyntax + "IS_DEFAULT",  bank.Is_Default  }
       
            };

            try
            {
                 // DbConnect reports failure through ErrMsg, so the check right after the call is
                 // what turns a failed statement into an exception for the caller.
                 dbconn.ExecuteNonQuery(strSql,dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                // Chk is set here only on the failure path, and the rethrow that follows means
                // this value is never returned.
                Chk = 1;
                throw errorinfo;
            }
            finally
            {
                param = null;
            }

            return Chk;

        }

        /// <summary>
        /// Counts EMP_BNK rows for a bank id and branch across all employees; the id comes from
        /// bank.ID, and the result is 0 when no row matches.
        /// </summary>
        public int LoadRowCountByBankIDAndBankBranch(Bank bank, DbConnect dbconn)
        {

            int recordcount = 0;

            string strSql = @"SELECT
COUNT(*)
FROM EMP_BNK
WHERE
BANK_ID=@Bank_Id
AND
BANK_BRANCH=@Bank_Branch";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "Bank_Id", bank.ID},
                {dbconn.ParamSyntax + "Bank_Branch", bank.Bank_Branch}
            };

            try
            {
                 // ExecuteScalar writes the COUNT(*) result into recordcount through the ref
                 // argument, which starts at 0.
                 dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref recordcount, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return recordcount;
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Get Count By EmpNo
        /// </summary>
        /// <param name="bank"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public int GetCountByEmpNo(Bank bank, DbConnect dbconn)
        {
            // Counts every EMP_BNK row for bank.Employee.No, deleted-flagged rows included, since
            // the query has no IS_DELETE filter; an employee with no accounts gives 0.
            int recordcount =0;
             string strSql = @"SELECT
COUNT(*)
FROM EMP_BNK
WHERE
EMP_NO=@EMP_NO";
             strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "EMP_NO", bank.Employee.No}
            };

            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref recordcount, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return recordcount;
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Lists all of one employee's bank rows, keyed on empobj.No, each with a BANKNAME looked
        /// up from BankMaster.
        /// </summary>
        public IDataReader LoadAllEmployeeBank(Employee empobj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

           // The correlated subquery matches on both BANK_ID and BANK_BRANCH, so BANKNAME is NULL
           // when BankMaster has no such pair, and a scalar subquery must find at most one row per
           // pair; rows come highest TRANSACTIONID first.
           string strSql = @"SELECT EB.*, 
 (SELECT BM.BankName FROM BankMaster BM WHERE EB.BANK_ID = BM.BANK_ID AND EB.BANK_BRANCH = BM.BANK_BRANCH) BANKNAME
  FROM EMP_BNK EB 
  WHERE EMP_NO= @EMP_NO
  ORDER BY TRANSACTIONID DESC";
           strSql = strSql.Replace("@", dbconn.ParamSyntax);

           param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "EMP_NO", empobj.No}
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

              
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }

            // The reader walks the filled in-memory table, so the caller reads rows after the
            // query has finished rather than over a live command.
            return dt.CreateDataReader();
        }

        /// <summary>
        /// Loads the single row whose TRANSACTIONID equals that of the first entry in empobj.Bank;
        /// other entries in the list are ignored.
        /// </summary>
        public IDataReader LoadAllEmployeeBankByTransID(Employee empobj, DbConnect dbconn)
        {
             DataTable dt = new DataTable();

             string strSql = @" SELECT *, 
 (SELECT BANKNAME FROM BANKMASTER WHERE BANK_ID = EMP_BNK.BANK_ID AND BANK_BRANCH = EMP_BNK.BANK_BRANCH) BANKNAME
  FROM EMP_BNK WHERE TRANSACTIONID = @TRANSACTIONID";

             strSql = strSql.Replace("@", dbconn.ParamSyntax);

             // empobj.Bank must hold at least one item, because index 0 is read without a check.
             param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "TRANSACTIONID", empobj.Bank[0].TransactionID}
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }

            return dt.CreateDataReader();
        }

        /// <summary>
        /// Finds other employees holding the same account number at the same bank id and branch, as
        /// a duplicate-account lookup.
        /// </summary>
        public IDataReader GetEmpBankByAccountNo(Employee empobj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

             // The comma join with E.EMP_NO = EB.EMP_NO pairs each bank row with its employee, and
             // E.EMP_NO <> @EMP_NO leaves out the employee being checked, so an empty result means
             // no other employee uses that account.
             string strSql = @"SELECT E.EMP_NO,E.EMP_NAME,EB.BANK_AC_NO,E.HIRED_DATE,E.TERMINATION_DATE,E.COMPANY_CODE,E.NEW_IC FROM EMPLOYEE E,EMP_BNK EB 
 WHERE E.EMP_NO = EB.EMP_NO AND EB.BANK_AC_NO=@BANK_AC_NO AND EB.BANK_ID = @BANK_ID AND EB.BANK_BRANCH = @BANK_BRANCH AND E.EMP_NO <> @EMP_NO";
 strSql = strSql.Replace("@", dbconn.ParamSyntax);

 // All four values, including the employee number to exclude, come from empobj.Bank[0] and its
 // Employee, not from empobj itself.
 param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "BANK_AC_NO", empobj.Bank[0].Bank_Ac_No},
                {dbconn.ParamSyntax + "BANK_ID", empobj.Bank[0].Bank_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", empobj.Bank[0].Bank_Branch},
                {dbconn.ParamSyntax + "EMP_NO", empobj.Bank[0].Employee.No}
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }


               
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }

            return dt.CreateDataReader();


        }

        /// <summary>
        /// Clears the split for all of one employee's rows at once: percent and amount become 0 and
        /// IS_DEFAULT becomes 'F', ready for new values to be written row by row.
        /// </summary>
        public void UpdatePercent(Bank bank, DbConnect dbconn)
        {
            string strSql = @"UPDATE EMP_BNK
 SET PERCENT_=0,AMOUNT=0,IS_DEFAULT='F' 
 WHERE EMP_NO=@EMP_NO";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax +"EMP_NO" , bank.Employee.No }
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
                        
        }

        /// <summary>
        /// Adds one bank row whose column list depends on the Bank: IS_DEFAULT is written only when
        /// Is_Default is "T", and BENEFICIARY, ID_TYPE and ID_NUMBER only when Country.Code is
        /// "MALAYSIA".
        /// </summary>
        public void InsertEmpBank(Bank bank, DbConnect dbconn)
        {
            // Each optional fragment ends in a comma so MULTI_CURR_FLAG can always close the list,
            // and the column and VALUES conditions must stay identical or the counts differ. For
            // example, Is_Default "F" with a non-Malaysian country gives 12 columns, while "T"
            // with "MALAYSIA" gives 16.
            string strSql = "INSERT INTO EMP_BNK\r\n ([EMP_NO],[BANK_ID],[BANK_BRANCH],[RECEIVER_BANK_NAME],\r\n [BANK_AC_NO],[REFERENCE_NO],[PARTICULAR],[IS_DELETE],[CURR_CODE],[AMOUNT],[PERCENT_],"
                + (bank.Is_Default == "T" ? "\r\n[IS_DEFAULT]," : "\r\n")
                + (bank.Country.Code == "MALAYSIA" ? "\r\n BENEFICIARY,ID_TYPE,ID_NUMBER," : "\r\n")
                + "\r\n [MULTI_CURR_FLAG])\r\n VALUES \r\n (@EMP_NO,@BANK_ID,@BANK_BRANCH,@RECEIVER_BANK_NAME,\r\n  @BANK_AC_NO,@REFERENCE_NO,@PARTICULAR,@IS_DELETE,@CURR_CODE,@AMOUNT,@PERCENT_,"
                + (bank.Is_Default == "T" ? "\r\n@IS_DEFAULT," : "\r\n")
                + (bank.Country.Code == "MALAYSIA" ? "\r\n @BENEFICIARY,@ID_TYPE,@ID_NUMBER," : "\r\n")
              + "\r\n  @MULTI_CURR_FLAG)";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            // The dictionary always carries all 16 values, including the ones whose markers the
            // chosen SQL leaves out; Country must be non-null because the SQL building above
            // already reads Country.Code.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "EMP_NO", bank.Employee.No},
                {dbconn.ParamSyntax + "BANK_ID", bank.Bank_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", bank.Bank_Branch},
                {dbconn.ParamSyntax + "RECEIVER_BANK_NAME", bank.Receiver_bank_name},
                {dbconn.ParamSyntax + "BANK_AC_NO", bank.Bank_Ac_No},
                {dbconn.ParamSyntax + "REFERENCE_NO", bank.Reference_no},
                {dbconn.ParamSyntax + "PARTICULAR", bank.Particular},
                {dbconn.ParamSyntax + "IS_DELETE", bank.Is_Delete},
                {dbconn.ParamSyntax + "CURR_CODE", bank.CurrencyCode.Value},
                {dbconn.ParamSyntax + "MULTI_CURR_FLAG", bank.Multi_Curr_Flag},
                {dbconn.ParamSyntax + "AMOUNT", bank.Amount},
                {dbconn.ParamSyntax + "PERCENT_", bank.Percent_},
                {dbconn.ParamSyntax + "IS_DEFAULT",bank.Is_Default},
                {dbconn.ParamSyntax + "BENEFICIARY",bank.Beneficiary},
                {dbconn.ParamSyntax + "ID_TYPE",bank.ID_Type},
                {dbconn.ParamSyntax + "ID_NUMBER",bank.ID_Number}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
                

            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Rewrites the identity and routing fields of the row picked by TRANSACTIONID; AMOUNT and
        /// PERCENT_ are not in the SET list, so the split is left as it was.
        /// </summary>
        public void UpdateEmpBank(Bank bank, DbConnect dbconn)
        {
            // The optional fragments start with a comma and follow MULTI_CURR_FLAG, so the SET
            // list stays valid: IS_DEFAULT changes only when Is_Default is "T", and the three
            // identity columns only for a "MALAYSIA" country code.
            string strSql = @"UPDATE EMP_BNK
  SET [EMP_NO] = @EMP_NO,[BANK_ID]=@BANK_ID,[BANK_BRANCH]=@BANK_BRANCH,[RECEIVER_BANK_NAME]=@RECEIVER_BANK_NAME,
 [BANK_AC_NO]=@BANK_AC_NO,[REFERENCE_NO]=@REFERENCE_NO,[PARTICULAR]=@PARTICULAR,[IS_DELETE]=@IS_DELETE,[CURR_CODE]=@CURR_CODE,
 [MULTI_CURR_FLAG]=@MULTI_CURR_FLAG"
+ (bank.Is_Default == "T" ? "\r\n,[IS_DEFAULT]=@IS_DEFAULT" : "\r\n")
+ (bank.Country.Code == "MALAYSIA" ? "\r\n,BENEFICIARY=@BENEFICIARY,ID_TYPE=@ID_TYPE,ID_NUMBER=@ID_NUMBER" : "\r\n") + "\r\n WHERE TRANSACTIONID=@TRANSACTIONID";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "EMP_NO", bank.Employee.No},
                {dbconn.ParamSyntax + "BANK_ID", bank.Bank_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", bank.Bank_Branch},
                {dbconn.ParamSyntax + "RECEIVER_BANK_NAME", bank.Receiver_bank_name},
                {dbconn.ParamSyntax + "BANK_AC_NO", bank.Bank_Ac_No},
                {dbconn.ParamSyntax + "REFERENCE_NO", bank.Reference_no},
                {dbconn.ParamSyntax + "PARTICULAR", bank.Particular},
                {dbconn.ParamSyntax + "IS_DELETE", bank.Is_Delete},
                {dbconn.ParamSyntax + "CURR_CODE", bank.CurrencyCode.Value},
                {dbconn.ParamSyntax + "MULTI_CURR_FLAG", bank.Multi_Curr_Flag},
                {dbconn.ParamSyntax + "IS_DEFAULT",bank.Is_Default},
                {dbconn.ParamSyntax + "TRANSACTIONID",bank.TransactionID},
                {dbconn.ParamSyntax + "BENEFICIARY",bank.Beneficiary},
                {dbconn.ParamSyntax + "ID_TYPE",bank.ID_Type},
                {dbconn.ParamSyntax + "ID_NUMBER",bank.ID_Number}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
              
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// EMP_BNK update For Grid
        /// </summary>
        /// <param name="bank"></param>
        /// <param name="dbconn"></param>
        public void UpdateEmpBankGrid(Bank bank, DbConnect dbconn)
        {
            // Changes only the split columns of one row picked by TRANSACTIONID, so a grid edit
            // cannot touch the account details.
            string strSql = @"UPDATE EMP_BNK
  SET [AMOUNT]=@AMOUNT,[PERCENT_]=@PERCENT_,[IS_DEFAULT]=@IS_DEFAULT, [CURR_CODE]=@CURR_CODE 
 WHERE TRANSACTIONID=@TRANSACTIONID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "PERCENT_", bank.Percent_},
                { dbconn.ParamSyntax + "IS_DEFAULT",bank.Is_Default},
                { dbconn.ParamSyntax + "CURR_CODE", bank.CurrencyCode.Value},
                { dbconn.ParamSyntax + "TRANSACTIONID",bank.TransactionID}
            };

            // A NaN Amount is stored as NULL through DBNull.Value; any other value goes through
            // unchanged. For example, NaN leaves AMOUNT NULL and 250.0 stores 250.
            if (double.IsNaN(bank.Amount))
                param.Add((dbconn.ParamSyntax + "AMOUNT"), DBNull.Value);
            else
                param.Add((dbconn.ParamSyntax + "AMOUNT"), bank.Amount);

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Inserts a full row with beneficiary and intermediary bank details. Unlike InsertEmpBank,
        /// all 32 columns, IS_DEFAULT included, are always written.
        /// </summary>
        public void InsertMultiBank(Bank obj, DbConnect dbconn)
        {
            string strSql = @"INSERT INTO EMP_BNK
 ([EMP_NO],[BANK_ID],[BANK_BRANCH],[BANK_AC_NO],[REFERENCE_NO],
 [PARTICULAR],[IS_DELETE],[CURR_CODE],[B_CURR_CODE],[MULTI_CURR_FLAG],[AMOUNT],
 [PERCENT_],[IS_DEFAULT],[BEN_BANK_AC_NAME],[B_BANK_SWIFTCODE],
 [RECEIVER_BANK_NAME],[B_BANK_ADDR1],[B_BANK_ADDR2],[B_BANK_ADDR3],
 [B_COUNTRY],[B_PARTY_IDENTIFIER],[ROUTE_MTD],[INTER_BANK_SWIFTCODE],
 [INTER_BANK_NAME],[INTER_BANK_ADDR1],[INTER_BANK_ADDR2],[INTER_BANK_ADDR3],
 [INTER_BANK_CTRY],[INTER_BANK_PARTY_ID],[DESCR4],[INTER_BANK_ROUTE_MTD],[IBAN_BIC])
 VALUES (@EMP_NO,@BANK_ID,@BANK_BRANCH,@BANK_AC_NO,@REFERENCE_NO,@PARTICULAR,
 @IS_DELETE,@CURR_CODE,@B_CURR_CODE,@MULTI_CURR_FLAG,@AMOUNT,@PERCENT_,@IS_DEFAULT,@BEN_BANK_AC_NAME,
 @B_BANK_SWIFTCODE,@RECEIVER_BANK_NAME,@B_BANK_ADDR1,@B_BANK_ADDR2,@B_BANK_ADDR3,
 @B_COUNTRY,@B_PARTY_IDENTIFIER,@ROUTE_MTD,@INTER_BANK_SWIFTCODE,@INTER_BANK_NAME,
 @INTER_BANK_ADDR1,@INTER_BANK_ADDR2,@INTER_BANK_ADDR3,@INTER_BANK_CTRY,
 @INTER_BANK_PARTY_ID,@DESCR4,@INTER_BANK_ROUTE_MTD,@IBAN_BIC)";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            // Two currency columns are filled from different properties: CURR_CODE from
            // CurrencyCode.Value and B_CURR_CODE from Curr_Code.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "EMP_NO", obj.Employee.No},
                {dbconn.ParamSyntax + "BANK_ID", obj.Bank_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", obj.Bank_Branch},
                {dbconn.ParamSyntax + "BANK_AC_NO", obj.Bank_Ac_No},
                {dbconn.ParamSyntax + "REFERENCE_NO", obj.Reference_no},
                {dbconn.ParamSyntax + "PARTICULAR", obj.Particular},
                {dbconn.ParamSyntax + "IS_DELETE", obj.Is_Delete},
                {dbconn.ParamSyntax + "B_CURR_CODE", obj.Curr_Code},
                {dbconn.ParamSyntax + "CURR_CODE", obj.CurrencyCode.Value},
                {dbconn.ParamSyntax + "MULTI_CURR_FLAG", obj.Multi_Curr_Flag},
                {dbconn.ParamSyntax + "AMOUNT", obj.Amount},
                {dbconn.ParamSyntax + "PERCENT_", obj.Percent_},
                {dbconn.ParamSyntax + "IS_DEFAULT",obj.Is_Default},
                {dbconn.ParamSyntax + "BEN_BANK_AC_NAME",obj.Ben_bank_ac_name},
                {dbconn.ParamSyntax + "B_BANK_SWIFTCODE",obj.B_bank_swiftcode},
                {dbconn.ParamSyntax + "RECEIVER_BANK_NAME",obj.Receiver_bank_name},
                {dbconn.ParamSyntax + "B_BANK_ADDR1",obj.B_bank_addr1},
                {dbconn.ParamSyntax + "B_BANK_ADDR2",obj.B_bank_addr2},
                {dbconn.ParamSyntax + "B_BANK_ADDR3",obj.B_bank_addr3}, 
                {dbconn.ParamSyntax + "B_COUNTRY",obj.B_Country},
                {dbconn.ParamSyntax + "B_PARTY_IDENTIFIER",obj.B_party_identifier},
                {dbconn.ParamSyntax + "ROUTE_MTD",obj.Route_mtd},
                {dbconn.ParamSyntax + "INTER_BANK_SWIFTCODE",obj.Inter_bank_swiftcod},
                {dbconn.ParamSyntax + "INTER_BANK_NAME",obj.Inter_bank_name},
                {dbconn.ParamSyntax + "INTER_BANK_ADDR1",obj.Inter_Bank_Addr1},
                {dbconn.ParamSyntax + "INTER_BANK_ADDR2",obj.Inter_Bank_Addr2},
                {dbconn.ParamSyntax + "INTER_BANK_ADDR3",obj.Inter_Bank_Addr3},
                {dbconn.ParamSyntax + "INTER_BANK_CTRY",obj.Inter_bank_ctry},
                {dbconn.ParamSyntax + "INTER_BANK_PARTY_ID",obj.Inter_bank_party_id},
                {dbconn.ParamSyntax + "DESCR4",obj.Descr4},
                {dbconn.ParamSyntax + "INTER_BANK_ROUTE_MTD",obj.Inter_bank_route_mtd},
                {dbconn.ParamSyntax + "IBAN_BIC",obj.Iban_bic}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Overwrites the bank, beneficiary and intermediary fields of the row picked by
        /// TRANSACTIONID; EMP_NO, IS_DELETE, AMOUNT and PERCENT_ do not appear in the SET list and
        /// keep their stored values.
        /// </summary>
        public void UpdateMultiBank(Bank obj, DbConnect dbconn)
        {
            string strSql =
            @" UPDATE EMP_BNK
 SET    [BANK_ID] = @BANK_ID, 
        [BANK_BRANCH] = @BANK_BRANCH, 
        [BANK_AC_NO] = @BANK_AC_NO, 
        [REFERENCE_NO] = @REFERENCE_NO, 
        [PARTICULAR] = @PARTICULAR, 
        [MULTI_CURR_FLAG] = @MULTI_CURR_FLAG, 
        [IS_DEFAULT] = @IS_DEFAULT, 
        [BEN_BANK_AC_NAME] = @BEN_BANK_AC_NAME, 
        [B_BANK_SWIFTCODE] = @B_BANK_SWIFTCODE, 
        [RECEIVER_BANK_NAME] = @RECEIVER_BANK_NAME, 
        [B_BANK_ADDR1] = @B_BANK_ADDR1, 
        [B_BANK_ADDR2] = @B_BANK_ADDR2, 
        [B_BANK_ADDR3] = @B_BANK_ADDR3, 
        [B_COUNTRY] = @B_COUNTRY, 
        [CURR_CODE] =@CURR_CODE,
        [B_CURR_CODE]=@B_CURR_CODE,
        [B_PARTY_IDENTIFIER] = @B_PARTY_IDENTIFIER, 
        [ROUTE_MTD] = @ROUTE_MTD, 
        [INTER_BANK_SWIFTCODE] = @INTER_BANK_SWIFTCODE, 
        [INTER_BANK_NAME] = @INTER_BANK_NAME, 
        [INTER_BANK_ADDR1] = @INTER_BANK_ADDR1, 
        [INTER_BANK_ADDR2] = @INTER_BANK_ADDR2, 
        [INTER_BANK_ADDR3] = @INTER_BANK_ADDR3, 
        [INTER_BANK_CTRY] = @INTER_BANK_CTRY, 
        [INTER_BANK_PARTY_ID] = @INTER_BANK_PARTY_ID, 
        [DESCR4] = @DESCR4, 
        [INTER_BANK_ROUTE_MTD] = @INTER_BANK_ROUTE_MTD, 
        [IBAN_BIC]=@IBAN_BIC
 WHERE  [TRANSACTIONID] = @TRANSACTIONID  ";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "EMP_NO", obj.Employee.No},
                {dbconn.ParamSyntax + "BANK_ID", obj.Bank_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", obj.Bank_Branch},
                {dbconn.ParamSyntax + "BANK_AC_NO", obj.Bank_Ac_No},
                {dbconn.ParamSyntax + "REFERENCE_NO", obj.Reference_no},
                {dbconn.ParamSyntax + "PARTICULAR", obj.Particular},
                {dbconn.ParamSyntax + "IS_DELETE", obj.Is_Delete},
                {dbconn.ParamSyntax + "CURR_CODE", obj.CurrencyCode.Value},
                {dbconn.ParamSyntax + "B_CURR_CODE", obj.Curr_Code},
                {dbconn.ParamSyntax + "MULTI_CURR_FLAG", obj.Multi_Curr_Flag},
                {dbconn.ParamSyntax + "AMOUNT", obj.Amount},
                {dbconn.ParamSyntax + "PERCENT_", obj.Percent_},
                {dbconn.ParamSyntax + "IS_DEFAULT",obj.Is_Default},
                {dbconn.ParamSyntax + "BEN_BANK_AC_NAME",obj.Ben_bank_ac_name},
                {dbconn.ParamSyntax + "B_BANK_SWIFTCODE",obj.B_bank_swiftcode},
                {dbconn.ParamSyntax + "RECEIVER_BANK_NAME",obj.Receiver_bank_name},
                {dbconn.ParamSyntax + "B_BANK_ADDR1",obj.B_bank_addr1},
                {dbconn.ParamSyntax + "B_BANK_ADDR2",obj.B_bank_addr2},
                {dbconn.ParamSyntax + "B_BANK_ADDR3",obj.B_bank_addr3},
                {dbconn.ParamSyntax + "B_COUNTRY",obj.B_Country},
                {dbconn.ParamSyntax + "B_PARTY_IDENTIFIER",obj.B_party_identifier},
                {dbconn.ParamSyntax + "ROUTE_MTD",obj.Route_mtd},
                {dbconn.ParamSyntax + "INTER_BANK_SWIFTCODE",obj.Inter_bank_swiftcod},
                {dbconn.ParamSyntax + "INTER_BANK_NAME",obj.Inter_bank_name},
                {dbconn.ParamSyntax + "INTER_BANK_ADDR1",obj.Inter_Bank_Addr1},
                {dbconn.ParamSyntax + "INTER_BANK_ADDR2",obj.Inter_Bank_Addr2},
                {dbconn.ParamSyntax + "INTER_BANK_ADDR3",obj.Inter_Bank_Addr3},
                {dbconn.ParamSyntax + "INTER_BANK_CTRY",obj.Inter_bank_ctry},
                {dbconn.ParamSyntax + "INTER_BANK_PARTY_ID",obj.Inter_bank_party_id},
                {dbconn.ParamSyntax + "DESCR4",obj.Descr4},
                {dbconn.ParamSyntax + "INTER_BANK_ROUTE_MTD",obj.Inter_bank_route_mtd},
                {dbconn.ParamSyntax + "IBAN_BIC",obj.Iban_bic},
                {dbconn.ParamSyntax + "TRANSACTIONID",obj.TransactionID}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql,dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Removes the row outright by TRANSACTIONID rather than setting IS_DELETE; an id that
        /// matches nothing removes no rows, and the code treats that as success.
        /// </summary>
        public void DeleteEmpBank(Bank bank, DbConnect dbconn)
        {
            string strSql = @"DELETE FROM EMP_BNK
WHERE
[TRANSACTIONID] = @TRANSACTIONID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "TRANSACTIONID", bank.TransactionID}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Counts rows that match bank id, branch, account number and employee together, so a
        /// result above 0 means this employee already holds this exact account.
        /// </summary>
        public int LoadCountByIdAndBranchAndEmpNo(Bank bank, DbConnect dbconn)
        {

            int recordcount = 0;

            string strSql = @"SELECT
 COUNT(*)
 FROM EMP_BNK
 WHERE
 BANK_ID=@Bank_Id
 AND
 BANK_BRANCH=@Bank_Branch
 AND BANK_AC_NO = @BANK_AC_NO
 AND EMP_NO=@EMP_NO";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "Bank_Id", bank.Bank_ID},
                {dbconn.ParamSyntax + "Bank_Branch", bank.Bank_Branch},
                {dbconn.ParamSyntax + "EMP_NO", bank.Employee.No},
                {dbconn.ParamSyntax + "BANK_AC_NO", bank.Bank_Ac_No}
            };

            try
            {
                dbconn.ExecuteScalar(strSql,dbconn.dbTrans, ref recordcount, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return recordcount;
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Writes one IS_DEFAULT value into every row of the employee, with no filter on bank, so
        /// all rows end up with the same flag.
        /// </summary>
        public void UpdateDefaultValue(Bank obj, DbConnect dbconn)
        {

            string strSql = @"
 UPDATE EMP_BNK
 SET    [IS_DEFAULT] = @IS_DEFAULT
 WHERE  EMP_NO = @EMP_NO ";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "IS_DEFAULT", obj.Is_Default},
                {dbconn.ParamSyntax + "EMP_NO", obj.Employee.No}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Update LORREVEX
        /// </summary>
        /// <param name="EmpNo"></param>
        /// <param name="dbconn"></param>
        public void UpdateDefaultValueLORREVEX(string EmpNo, DbConnect dbconn)
        {

            // Two UPDATEs run in one batch over disjoint row sets: every non-'CHEQ' row gets 0
            // percent, 'N' and amount 0, and the 'CHEQ' row gets 100 percent and 'T'. For rows
            // CHEQ and one bank, the bank row goes to 0 and CHEQ to 100; with no CHEQ row, nothing
            // ends at 100.
            string strSql = @"UPDATE EMP_BNK SET PERCENT_ = '0', IS_DEFAULT = 'N', AMOUNT='0' 
 WHERE BANK_ID <> 'CHEQ'	AND EMP_NO=@EMP_NO
 UPDATE EMP_BNK SET PERCENT_ = '100',IS_DEFAULT = 'T', AMOUNT='0'
 WHERE BANK_ID = 'CHEQ'	AND EMP_NO=@EMP_NO";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            // One dictionary entry serves both @EMP_NO markers in the batch, since both statements
            // use the same name.
            param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "EMP_NO", EmpNo}
               
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }


        /// <summary>
        /// Update Default Cash
        /// </summary>
        /// <param name="EmpNo"></param>
        /// <param name="dbconn"></param>
        public void UpdateDefaultCash(string EmpNo, DbConnect dbconn)
        {

            // Same two-statement reset as the CHEQ variant, but the 'CASH' row receives 100
            // percent and 'T' while every other row of the employee drops to 0 and 'N'.
            string strSql = @"UPDATE EMP_BNK SET PERCENT_ = '0', IS_DEFAULT = 'N', AMOUNT='0' 
 WHERE BANK_ID <> 'CASH'	AND EMP_NO=@EMP_NO
 UPDATE EMP_BNK SET PERCENT_ = '100',IS_DEFAULT = 'T', AMOUNT='0'
 WHERE BANK_ID = 'CASH'	AND EMP_NO=@EMP_NO";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "EMP_NO", EmpNo}
               
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql,dbconn.dbTrans,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Insert New EmployeeCashCheque Value thru LORREVEX 
        /// </summary>
        /// <param name="bank"></param>
        /// <param name="dbconn"></param>
        public int InsertCashCheqDB(EmsDetailsBankItem bank, DbConnect dbconn)
        {
            // Inserts the same nine columns as InsertDefaultEmpBank, but reads them from an
            // EmsDetailsBankItem, whose CurrencyCode and EmpNo are used directly rather than
            // through nested objects; it returns 0 on any normal return.
            int Chk = 0;
            string strSql = @"INSERT INTO EMP_BNK
(
[BANK_ID],
[BANK_BRANCH],
[MULTI_CURR_FLAG],
[CURR_CODE],
[EMP_NO],
[AMOUNT],
[PERCENT_],
[IS_DELETE],
[IS_DEFAULT]
)
Values
(
@BANK_ID,
@BANK_BRANCH,
@MULTI_CURR_FLAG,
@CURR_CODE,
@EMP_NO,
@AMOUNT,
@PERCENT_,
@IS_DELETE,
@IS_DEFAULT
)";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "BANK_ID",  bank.BankID  },
                { dbconn.ParamSyntax + "BANK_BRANCH",  bank.BankBranch  },
                { dbconn.ParamSyntax + "MULTI_CURR_FLAG",  bank.MultiCurrFlag  },
                { dbconn.ParamSyntax + "CURR_CODE",  bank.CurrencyCode  },
                { dbconn.ParamSyntax + "EMP_NO",  bank.EmpNo  },
                { dbconn.ParamSyntax + "AMOUNT",bank.Amount  },
                { dbconn.ParamSyntax + "PERCENT_",  bank.Percent_  },
                { dbconn.ParamSyntax + "IS_DELETE",  bank.IsDelete  },
                { dbconn.ParamSyntax + "IS_DEFAULT",  bank.IsDefault  }
       
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql,dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                Chk = 1;
                throw errorinfo;
            }
            finally
            {
                param = null;
            }

            return Chk;
        }

        /// <summary>
        /// Get Employee IsNot Equal 100
        /// </summary>
        /// <param name="EmpNo"></param>
        public int GetEmployeePercentIsNotEqual100(string EmpNo, DbConnect dbconn)
        {
            // The grouped query yields a row only when the employee's percentages add up to
            // something other than 100 but above 0. For example, 60 and 30 (sum 90) produce a row,
            // 60 and 40 (sum 100) produce none, and all zeros produce none.
            string strsql = @"SELECT RTRIM(EMP_NO)EMP_NO FROM EMP_BNK WHERE EMP_NO = @EMP_NO  GROUP BY EMP_NO HAVING SUM(PERCENT_) <> 100 AND SUM(PERCENT_) >0";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            // Starts at 0 and is returned as is unless ExecuteScalar writes a value into it
            // through the ref argument.
            int ReturnValue = 0;

            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "EMP_NO",EmpNo}
            };
            try
            {
                dbconn.ExecuteScalar(strsql, dbconn.dbTrans, ref ReturnValue, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }

            return ReturnValue;
        }

        /// <summary>
        /// Same account-sharing lookup as GetEmpBankByAccountNo, but it excludes rows by IC number
        /// instead of employee number, so records of the same person under another employee number
        /// are also left out.
        /// </summary>
        public DataTable GetEmpBankByAccountNoByNotSameNewIc(Employee empobj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string strSql = @"SELECT E.EMP_NO,E.EMP_NAME,EB.BANK_AC_NO,E.HIRED_DATE,E.TERMINATION_DATE,E.COMPANY_CODE,E.NEW_IC FROM EMPLOYEE E,EMP_BNK EB 
 WHERE E.EMP_NO = EB.EMP_NO AND EB.BANK_AC_NO=@BANK_AC_NO AND EB.BANK_ID = @BANK_ID AND EB.BANK_BRANCH = @BANK_BRANCH AND E.NEW_IC <> @NEW_IC";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            // The IC to exclude comes from empobj.Bank[0].Employee.Nric, so the first Bank entry
            // must carry an Employee.
            param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "BANK_AC_NO", empobj.Bank[0].Bank_Ac_No},
                {dbconn.ParamSyntax + "BANK_ID", empobj.Bank[0].Bank_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", empobj.Bank[0].Bank_Branch},
                {dbconn.ParamSyntax + "NEW_IC", empobj.Bank[0].Employee.Nric}
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception errorinfo)
            {
                throw errorinfo;
            }
            finally
            {
                param = null;
            }

            // Returns the filled DataTable itself rather than a reader, so the caller can index
            // rows or count them directly.
            return dt;

        }
    }
}
