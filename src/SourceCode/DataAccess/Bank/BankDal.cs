/*
 * Reads and writes the bank master table and the settlement table, building SQL text for each call
 * and running it through a caller-supplied DbConnect on that connection's dbTrans. Most methods
 * write their placeholders with '@', then swap every '@' for the connection's ParamSyntax and key
 * their parameter dictionary with the same prefix, so the text and the keys line up whatever
 * prefix the provider uses. Failures are detected by reading DbConnect.ErrMsg after each call and
 * rethrowing a non-blank message as an Exception. The parameter dictionary lives in one instance
 * field that each method fills and then clears in finally, so an instance serves one call at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using Lorrerex.DbUtil;
using System.Data.SqlClient;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class BankDAL
    {
        /// <summary>
        /// Name of the table that the bank queries in this class read and write.
        /// </summary>
        public const string tablename = "BANKMASTER";
        /// <summary>
        /// Per-call parameter map, keyed by ParamSyntax plus the placeholder name; set at the start
        /// of a call and reset to null in finally, so it holds nothing between calls.
        /// </summary>
        Dictionary<String, Object> param;
        /// <summary>
        /// Adds one BANKMASTER row from bank; ID, name, branch and officer come from bank itself
        /// and the contact fields from bank.Address, except Address4, which is read from bank
        /// directly.
        /// </summary>
        public void Insert(Bank bank, DbConnect dbconn)
        {
            // IBG_BANKCODE and its value placeholder are spliced in only when bank.Country.Name is
            // exactly "MALAYSIA" (case-sensitive), so for any other country that column is not
            // written by this insert.
            string _sql = @"INSERT INTO BANKMASTER
 (
[BANK_ID],
[BANKNAME],
[BANK_BRANCH],
[BK_OFFICER],
[PHONENUMBER],
[FAXNUMBER],
[COUNTRY],
[ADDRESS1],
[ADDRESS2],
[ADDRESS3],
[ADDRESS4]," + (bank.Country.Name == "MALAYSIA" ? @"
[IBG_BANKCODE], " : "") + @"
[POSTALCODE])
 Values
(
@BankID,
@BankName,
@BankBranch,
@BankOfficer,
@PhoneNumber,
@FaxNumber,
@Country,
@Address1,
@Address2,
@Address3,
@Address4," + (bank.Country.Name == "MALAYSIA" ? @"
@IBGBankCode, " : "") + @"
@PostalCode
)";
            // Runs after the SQL is fully built, so the placeholders inside the optional MALAYSIA
            // fragment are converted too; with a ParamSyntax of ':' the text '@BankID' becomes
            // ':BankID', matching the key built below.
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                // The IBGBankCode entry is added for every country, even when the SQL above does
                // not refer to it.
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "BankID", bank.ID},
                    {dbconn.ParamSyntax + "BankName", bank.BankName},
                    {dbconn.ParamSyntax + "BankBranch", bank.Bank_Branch},
                    {dbconn.ParamSyntax + "BankOfficer", bank.Officer},
                    {dbconn.ParamSyntax + "PhoneNumber", bank.Address.PhoneNumber},
                    {dbconn.ParamSyntax + "FaxNumber", bank.Address.OfficeFax},
                    {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                    {dbconn.ParamSyntax + "Address1", bank.Address.Address1},
                    {dbconn.ParamSyntax + "Address2", bank.Address.Address2},
                    {dbconn.ParamSyntax + "Address3", bank.Address.Address3},
                    {dbconn.ParamSyntax + "Address4", bank.Address4},
                    {dbconn.ParamSyntax + "PostalCode", bank.Address.Postal},
                    {dbconn.ParamSyntax + "IBGBankCode", bank.IBG_BANKCODE}
                };

                // Runs on the connection's dbTrans, so the change belongs to whatever transaction
                // the caller has open on that connection.
                dbconn.ExecuteNonQuery(_sql, dbconn.dbTrans, param);
                // DbConnect reports failures through ErrMsg, so a message that is non-blank after
                // trimming is turned into an exception; a message of only spaces counts as
                // success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clearing the shared field in finally resets it after success and failure alike.
                param = null;
            }
        }

        /// <summary>
        /// Update current Bank detail by specified AutoID
        /// </summary>
        /// <param name="bank">Bank</param>
        public void Update(Bank bank, DbConnect dbconn)
        {
            // Matches the row by its surrogate key [ID] (bank.AutoID), not by BANK_ID, so BANK_ID
            // itself can be changed by this statement; the IBG_BANKCODE assignment is appended
            // only when bank.Country.Name is "MALAYSIA", leaving the stored code untouched for
            // other countries.
            string _sql = @"
UPDATE BANKMASTER
SET
[BANK_ID] = @Bankid,
[BANKNAME] = @Bankname,
[BANK_BRANCH] = @Bankbranch,
[BK_OFFICER] = @Bankofficer,
[PHONENUMBER] = @Phonenumber,
[FAXNUMBER] = @Faxnumber,
[COUNTRY] = @Country,
[ADDRESS1] = @Address1,
[ADDRESS2] = @Address2,
[ADDRESS3] = @Address3,
[ADDRESS4] = @Address4,
[POSTALCODE] = @Postalcode" + (bank.Country.Name == "MALAYSIA" ? @"
,[IBG_BANKCODE] = @IBGBankCode " : "") + @"
WHERE
[ID] = @Id ";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                // Same values as Insert, plus the AutoID used in the WHERE clause.
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "BankID", bank.ID},
                    {dbconn.ParamSyntax + "BankName", bank.BankName},
                    {dbconn.ParamSyntax + "BankBranch", bank.Bank_Branch},
                    {dbconn.ParamSyntax + "BankOfficer", bank.Officer},
                    {dbconn.ParamSyntax + "PhoneNumber", bank.Address.PhoneNumber},
                    {dbconn.ParamSyntax + "FaxNumber", bank.Address.OfficeFax},
                    {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                    {dbconn.ParamSyntax + "Address1", bank.Address.Address1},
                    {dbconn.ParamSyntax + "Address2", bank.Address.Address2},
                    {dbconn.ParamSyntax + "Address3", bank.Address.Address3},
                    {dbconn.ParamSyntax + "Address4", bank.Address4},
                    {dbconn.ParamSyntax + "PostalCode", bank.Address.Postal},
                    {dbconn.ParamSyntax + "ID", bank.AutoID},
                    {dbconn.ParamSyntax + "IBGBankCode", bank.IBG_BANKCODE}
                };

                dbconn.ExecuteNonQuery(_sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Delete specified Bank
        /// </summary>
        /// <param name="bank">Bank</param>
        public void Delete(Bank bank, DbConnect dbconn)
        {
            // Removes the single row whose surrogate [ID] equals bank.AutoID; no other field of
            // bank is read.
            string _sql = @"DELETE
FROM BANKMASTER
WHERE
[ID] = @ID";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "ID", bank.AutoID}
                };

                dbconn.ExecuteNonQuery(_sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Counts banks in the same country whose BANK_ID matches bank.ID as a LIKE pattern, so any
        /// % or _ in the value act as wildcards, and a value without them matches only equal IDs.
        /// </summary>
        public int GetRowCountByBankID(Bank bank, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Stays 0 unless ExecuteScalar writes the count back through the ref argument.
            int rowCount = 0;
            string _sql = @"SELECT
COUNT(*)
FROM BANKMASTER
WHERE
[COUNTRY] = @Country
AND
[BANK_ID] LIKE @BankID";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                    {dbconn.ParamSyntax + "BankID", bank.ID}
                };

                 // COUNT(*) yields one row even when nothing matches, so the scalar is the number
                 // of matches, 0 when there are none.
                 dbconn.ExecuteScalar(_sql, dbconn.dbTrans, ref rowCount, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return rowCount;
        }

        /// <summary>
        /// Same country-scoped LIKE count as GetRowCountByBankID, but matched against BANK_BRANCH
        /// using bank.Bank_Branch.
        /// </summary>
        public int GetRowCountByBankBranch(Bank bank, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string _sql = @"SELECT
COUNT(*)
FROM BANKMASTER
WHERE
[COUNTRY] = @Country
AND
[BANK_BRANCH] LIKE @BankBranch";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            int rowCount = 0;
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                    {dbconn.ParamSyntax + "BankBranch", bank.Bank_Branch}
                };


                 dbconn.ExecuteScalar(_sql, dbconn.dbTrans, ref rowCount, param);
                 if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                     throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return rowCount;
        }

        /// <summary>
        /// Same country-scoped LIKE count again, matched against BANKNAME using bank.BankName.
        /// </summary>
        public int GetRowCountByBankName(Bank bank, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string _sql = @"SELECT
COUNT(*)
FROM BANKMASTER
WHERE
[COUNTRY] = @Country
AND
[BANKNAME] LIKE @BankName";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            int rowcount = 0;
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                    {dbconn.ParamSyntax + "BankName", bank.BankName}
                };

                dbconn.ExecuteScalar(_sql, dbconn.dbTrans, ref rowcount, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return rowcount;
        }

        /// <summary>
        /// Get Bank Master Detail By Specified AutoID
        /// </summary>
        /// <param name="bank">Bank</param>
        /// <returns>A Table consists of information of BankMaster By specified AutoID</returns>
        public DataTable LoadByAutoID(Bank bank, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string _sql = @"SELECT
*
FROM BANKMASTER
WHERE
[ID]=@ID";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "ID", bank.AutoID}
                };

                // Fills dt with every column of the matching row; an AutoID with no match yields
                // no rows.
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }

        /// <summary>
        /// Returns trimmed contact columns for every bank whose BANK_ID equals the ID of any bank
        /// in banks, by building one OR'ed equality per list item, each with its own numbered
        /// placeholder.
        /// </summary>
        public DataTable LoadBankIDandBranchandNameabdPhoneNumberandFaxNumberandByBankIDs(List<Bank> banks, DbConnect dbconn)
        {
            string _sql = @"SELECT
BANK_ID,
BANK_BRANCH,
RTRIM(BANKNAME) as BANKNAME,
RTRIM(PHONENUMBER) as PHONENUMBER,
RTRIM(FAXNUMBER) as FAXNUMBER
from BANKMASTER
where
{Condition} ";
            DataTable dt = new DataTable();
            string condition = "";
            param = new Dictionary<string, object>();
            try
            {
                // For two banks the loop produces "[BANK_ID]=@Bank0 OR [BANK_ID]=@Bank1" and the
                // keys Bank0 and Bank1, each prefixed with ParamSyntax; the OR is skipped after
                // the last item. The list needs at least one item, since otherwise nothing follows
                // WHERE.
                for (int i = 0; i < banks.Count; i++)
                {
                    condition += string.Format(@"
[BANK_ID]=@Bank{0}", i);

                    if (banks.Count != (i + 1))
                    {
                        condition += @"
 OR ";
                    }

                    // Keys carry the loop index rather than the ID, so repeated IDs in the list
                    // still get distinct keys.
                    param.Add(dbconn.ParamSyntax + string.Format("Bank{0}", i), banks[i].ID);
                }

                // {Condition} is substituted before the '@' swap so the generated @BankN
                // placeholders are converted along with the rest.
                _sql = _sql.Replace("{Condition}", condition);
                _sql = _sql.Replace("@", dbconn.ParamSyntax);

                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return dt;
        }

        
        /// <summary>
        /// Returns all columns of every bank whose COUNTRY equals country.Name exactly, with no
        /// LIKE matching.
        /// </summary>
        public DataTable LoadByCountry(Country country, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string _sql = @"SELECT
*
FROM BANKMASTER
WHERE
[COUNTRY] = @Country";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Country", country.Name}
                };

                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return dt;
        }

        /// <summary>
        /// Returns one page of the banks in bank's country whose BANK_ID matches bank.ID as a LIKE
        /// pattern, numbered by ROW_NUMBER in BANK_ID order.
        /// </summary>
        public DataTable LoadByBankIDandCountryNameandRowRange(Bank bank, RowRange rowrange, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Parameters are built before the SQL here; the order does not matter, since the keys
            // already carry ParamSyntax.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "ID", bank.ID},
                {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                {dbconn.ParamSyntax + "Start", rowrange.Start},
                {dbconn.ParamSyntax + "End", rowrange.End}
            };
            // RANK starts at 1 and BETWEEN is inclusive at both ends: Start 11 and End 20 return
            // the 11th to 20th matches, ten rows, and the extra RANK column comes back alongside
            // the bank columns.
            string _sql = @"SELECT
*
FROM
(
SELECT
*,
ROW_NUMBER() OVER (ORDER BY [BANK_ID]) AS RANK
FROM BANKMASTER
WHERE
[COUNTRY] = @Country
AND
[BANK_ID] LIKE @ID
) AS BANKMASTER
WHERE
RANK BETWEEN @Start AND @End";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return dt;
        }

        /// <summary>
        /// Same paging as LoadByBankIDandCountryNameandRowRange, filtered by BANK_BRANCH LIKE
        /// bank.Bank_Branch; rows are still numbered in BANK_ID order, not branch order.
        /// </summary>
        public DataTable LoadByBankBranchandCountryNameandRowRange(Bank bank, RowRange rowrange, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Branch", bank.Bank_Branch},
                {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                {dbconn.ParamSyntax + "Start", rowrange.Start},
                {dbconn.ParamSyntax + "End", rowrange.End}
            };
            string _sql = @"SELECT
*

FROM
(
SELECT
*,
ROW_NUMBER() OVER (ORDER BY [BANK_ID]) AS RANK
FROM BANKMASTER
WHERE
[COUNTRY] = @Country
AND
BANK_BRANCH LIKE @Branch
) AS BANKMASTER
WHERE
RANK BETWEEN @Start AND @End";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return dt;
        }

        /// <summary>
        /// Same paging again, filtered by BANKNAME LIKE bank.BankName and numbered in BANK_ID
        /// order.
        /// </summary>
        public DataTable LoadByBankNameandCountryNameandRowRange(Bank bank, RowRange rowrange, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "BankName", bank.BankName},
                {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                {dbconn.ParamSyntax + "Start", rowrange.Start},
                {dbconn.ParamSyntax + "End", rowrange.End}
            };
            string _sql = @"SELECT
*
FROM
(
SELECT
*,
ROW_NUMBER() OVER (ORDER BY [BANK_ID]) AS RANK
FROM BANKMASTER
WHERE
[COUNTRY] = @Country
AND
BANKNAME LIKE @BankName
) AS BANKMASTER
WHERE
RANK BETWEEN @Start AND @End";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return dt;
        }

        /// <summary>
        /// Counts rows with exactly this BANK_ID and BANK_BRANCH across all countries; it reads
        /// bank.Bank_ID, not bank.ID as the other bank queries do.
        /// </summary>
        public int BankIDAndBankBranchCount(Bank bank, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            int rowcount = 0;
            string _sql = @"SELECT
Count(*)
FROM BANKMASTER
WHERE
[BANK_ID] = @BankID
AND
[BANK_BRANCH] = @BankBranch";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "BankID", bank.Bank_ID},
                {dbconn.ParamSyntax + "BankBranch", bank.Bank_Branch}
            };

            try
            {
                dbconn.ExecuteScalar(_sql, dbconn.dbTrans, ref rowcount, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return rowcount;
        }

        /// <summary>
        /// Lists each distinct BANK_ID and BankName pair from all countries; an ID stored with two
        /// different names appears once per name.
        /// </summary>
        public DataTable LoadUniqueBankIDandBankName(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string _sql = @"Select
Distinct
[BANK_ID],
[BankName]
from BANKMASTER";

            try
            {
                // The SQL has no placeholders, so it skips the ParamSyntax swap and uses the
                // FillTable overload without a parameter map.
                dbconn.FillTable(_sql, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }
        /// <summary>
        /// Name of the settlement table used by the settlement methods below.
        /// </summary>
        public const string SettlementTable = "SETTLEMENT";

        /// <summary>
        /// Lists banks for obj.COUNTRY sorted by BANKNAME, with the surrogate ID, bank ID and
        /// branch; IBG_BANKCODE is added to the columns only when obj.COUNTRY is exactly
        /// "MALAYSIA", so callers must not expect that column otherwise.
        /// </summary>
        public DataTable GetAllBankByCountryForBankSetup(BankMasterSetup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string _sql = @"SELECT ID, BANK_ID,BANK_BRANCH,BANKNAME" + (obj.COUNTRY == "MALAYSIA" ? ",IBG_BANKCODE" : "") + @" FROM BANKMASTER WHERE COUNTRY = @COUNTRY ORDER BY BANKNAME";
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "COUNTRY", obj.COUNTRY}
            };

            _sql = _sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            
            return dt;
        }

        /// <summary>
        /// Looks up the trimmed bank name for an exact BANK_ID, BANK_BRANCH and COUNTRY match and
        /// returns it as a string, or an empty string when no row matches.
        /// </summary>
        public string GetBankNameByIdAndBranch(EmployerBankSetup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string str = string.Empty;

            string _sql = @"SELECT RTRIM(BANKNAME)BANKNAME FROM BANKMASTER WHERE BANK_ID = @BANK_ID AND BANK_BRANCH=@BANK_BRANCH AND COUNTRY=@COUNTRY";
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "COUNTRY", obj.COUNTRY},
                {dbconn.ParamSyntax + "BANK_ID", obj.BANK_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", obj.BANK_BRANCH},
            };

            _sql = _sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                // Only the first row is read if several match.
                if (dt != null && dt.Rows.Count > 0)
                    str = dt.Rows[0]["BANKNAME"].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return str;
        }

        /// <summary>
        /// Loads settlement accounts for SelectedCountry. A SelectedBank of "0" returns every
        /// settlement row of that country; any other value is read as "branch-name" and returns
        /// those settlement rows joined to employee bank records with the same bank and branch
        /// code, plus each employee's name, country code and the period's transfer amount.
        /// </summary>
        public DataTable LoadSettlement(DbConnect dbconn, string SelectedBank, Period periodObj, string SelectedCountry)
        {
            DataTable dt = new DataTable();
            string _sql = "";
            // The two-element array is replaced by whatever Split returns.
            string[] banksplit = new string[2];
            // Split runs even for "0"; "001-ABC" gives ["001", "ABC"], and for "A-B-C" only "B" is
            // taken as the name.
            banksplit = SelectedBank.Split('-');

            // Any value other than "0" must contain a hyphen, or reading banksplit[1] below throws
            // IndexOutOfRangeException.
            if (SelectedBank != "0")
            {
                // EMP_NAME, COUNTRYCODE and NETT are correlated subqueries that SQL Server accepts
                // only when each returns at most one row; NETT takes Tran_Amt from BANKTRX for the
                // same account and employee in the given period, with BANK_AC_NO compared as text
                // against '0'.
                _sql = "SELECT S.ID, S.BANKCODE, S.BRANCHCODE, S.SETTLEMENT_AC_NO, S.CURR_CODE, S.BANKNAME, S.ADDR, S.COMPANYNAME, S.SWIFTCODE, S.COMPANYNAME, EB.EMP_NO, (SELECT EMP_NAME FROM EMPLOYEE E WHERE EB.EMP_NO = E.EMP_NO) AS EMP_NAME, EB.BEN_BANK_AC_NAME, EB.B_BANK_SWIFTCODE,EB.RECEIVER_BANK_NAME, EB.B_BANK_ADDR1, EB.B_BANK_ADDR2, EB.B_BANK_ADDR3, EB.B_COUNTRY, EB.BANK_ID,EB.BANK_BRANCH, EB.BANK_AC_NO, EB.CURR_CODE, (select CountryCode from Countries where Country = EB.B_COUNTRY) AS COUNTRYCODE, (select Tran_Amt from BANKTRX A WHERE A.BANK_AC_NO=EB.BANK_AC_NO AND A.EMP_NO=EB.EMP_NO AND A.BANK_AC_NO>'0' AND PERIOD=@Period ) AS NETT FROM SETTLEMENT S, EMP_BNK EB WHERE S.BRANCHCODE = EB.BANK_BRANCH AND S.BANKCODE=EB.BANK_ID AND S.BANKNAME= @BankName AND BRANCHCODE=@BranchCode AND COUNTRY=@Country ORDER BY S.BANKCODE ";
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Period", Convert.ToString(periodObj.Value)},
                    {dbconn.ParamSyntax + "BankName", banksplit[1]},
                    {dbconn.ParamSyntax + "BranchCode", banksplit[0]},
                    {dbconn.ParamSyntax + "Country", SelectedCountry}
                };
            }
            else
            {
                // Without a chosen bank, only the settlement table's own columns are selected,
                // with no employee data.
                _sql = "SELECT ID, BANKCODE, BRANCHCODE, SETTLEMENT_AC_NO, CURR_CODE, BANKNAME, ADDR, COMPANYNAME, SWIFTCODE FROM SETTLEMENT WHERE COUNTRY=@Country ORDER BY BANKCODE ";
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Country", SelectedCountry}
                };
            }
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }

        /// <summary>
        /// Adds one SETTLEMENT row; CURRENCYCODE feeds CURR_CODE, BANK_ADDRESS feeds ADDR,
        /// BANK_CODE feeds BANKCODE and BANK_BRANCH feeds BRANCHCODE, while the other columns take
        /// the property of the same name.
        /// </summary>
        public void InsertSettlement(BankMasterSetup obj, DbConnect dbconn)
        {
            string _sql = @"INSERT INTO
SETTLEMENT
(
[CURR_CODE],
[SETTLEMENT_AC_NO],
[BANKNAME],
[ADDR],
[SWIFTCODE],
[BANKCODE],
[BRANCHCODE], 
[COUNTRY],
[COMPANYNAME] 
)
Values
(
@CURR_CODE,
@SETTLEMENT_AC_NO,
@BANKNAME,
@ADDR,
@SWIFTCODE,
@BANKCODE,
@BRANCHCODE, 
@COUNTRY,
@COMPANYNAME 
)";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "CURR_CODE", obj.CURRENCYCODE},
                {dbconn.ParamSyntax + "SETTLEMENT_AC_NO", obj.SETTLEMENT_AC_NO},
                {dbconn.ParamSyntax + "BANKNAME", obj.BANKNAME},
                {dbconn.ParamSyntax + "ADDR", obj.BANK_ADDRESS},
                {dbconn.ParamSyntax + "SWIFTCODE", obj.SWIFTCODE},
                {dbconn.ParamSyntax + "BANKCODE", obj.BANK_CODE},
                {dbconn.ParamSyntax + "BRANCHCODE", obj.BANK_BRANCH},
                {dbconn.ParamSyntax + "COUNTRY", obj.COUNTRY},
                {dbconn.ParamSyntax + "COMPANYNAME", obj.COMPANYNAME}
            };

            try
            {
                dbconn.ExecuteNonQuery(_sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Deletes a settlement row by ID; this overload of Delete works on SETTLEMENT, whereas
        /// Delete(Bank, DbConnect) works on BANKMASTER.
        /// </summary>
        public void Delete(int id, DbConnect dbconn)
        {
            // The integer is written into the SQL text as a quoted literal rather than a
            // parameter, so no ParamSyntax swap or parameter map is involved; an id of 42 gives
            // WHERE ID = '42'.
            string _sql = "DELETE FROM SETTLEMENT WHERE ID = '" + id + "'";
            try
            {
                // There is no finally block here because the param field is never set.
                dbconn.ExecuteNonQuery(_sql, dbconn.dbTrans);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists the distinct trimmed company names of employees with payroll history in the given
        /// period and the given employer bank code; NULL companies come back as empty strings.
        /// </summary>
        public DataTable GetEmpByEmployerBank(DbConnect dbconn, Dictionary<string, object> param)
        {
            // SET NOCOUNT ON stops row-count messages from being returned with the result set.
            string _sql = @"SET NOCOUNT ON;

SELECT DISTINCT
    ISNULL(RTRIM(P_HTRX.COMPANY), '') AS COMPANY
FROM
    EMPLOYEE
    INNER JOIN P_HTRX ON EMPLOYEE.EMP_NO = P_HTRX.EMPCODE
WHERE
    P_HTRX.PERIOD = @Period AND
    EMPLOYEE.ER_BANK_CODE = @EmployerBank;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            // The caller's dictionary is passed as is and the '@' placeholders are not swapped, so
            // its keys must be in the form this FillTable overload expects; ErrMsg is not checked
            // after this call.
            dbconn.FillTable(_sql,false, ref dt, param);

            return dt;
        }



        /// <summary>
        /// Insert new Bank detail
        /// </summary>
        /// <param name="bank">Bank</param>
        public void InsertLORREVEX(Bank bank, DbConnect dbconn)
        {
            // Insert that also stores CHK_AC_NO_LEN from bank.AccountNoLengh and CHKACC_NO from
            // bank.CheckAccountNo; the rest, including the MALAYSIA-only IBG_BANKCODE, matches
            // Insert.
            string _sql = @"INSERT INTO BANKMASTER
 (
[BANK_ID],
[BANKNAME],
[BANK_BRANCH],
[BK_OFFICER],
[PHONENUMBER],
[FAXNUMBER],
[COUNTRY],
[ADDRESS1],
[ADDRESS2],
[ADDRESS3],
[ADDRESS4],
[CHK_AC_NO_LEN],[CHKACC_NO]," + (bank.Country.Name == "MALAYSIA" ? @"
[IBG_BANKCODE], " : "") + @"
[POSTALCODE])
 Values
(
@BankID,
@BankName,
@BankBranch,
@BankOfficer,
@PhoneNumber,
@FaxNumber,
@Country,
@Address1,
@Address2,
@Address3,
@Address4,
@AccountLenght,@CheckAccountNo," + (bank.Country.Name == "MALAYSIA" ? @"
@IBGBankCode, " : "") + @"
@PostalCode
)";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "BankID", bank.ID},
                    {dbconn.ParamSyntax + "BankName", bank.BankName},
                    {dbconn.ParamSyntax + "BankBranch", bank.Bank_Branch},
                    {dbconn.ParamSyntax + "BankOfficer", bank.Officer},
                    {dbconn.ParamSyntax + "PhoneNumber", bank.Address.PhoneNumber},
                    {dbconn.ParamSyntax + "FaxNumber", bank.Address.OfficeFax},
                    {dbconn.ParamSyntax + "Country", bank.Address.Country.Name},
                    {dbconn.ParamSyntax + "Address1", bank.Address.Address1},
                    {dbconn.ParamSyntax + "Address2", bank.Address.Address2},
                    {dbconn.ParamSyntax + "Address3", bank.Address.Address3},
                    {dbconn.ParamSyntax + "Address4", bank.Address4},
                    {dbconn.ParamSyntax + "PostalCode", bank.Address.Postal},
                    {dbconn.ParamSyntax + "IBGBankCode", bank.IBG_BANKCODE},
                    {dbconn.ParamSyntax + "AccountLenght", bank.AccountNoLengh},
                    {dbconn.ParamSyntax + "CheckAccountNo", bank.CheckAccountNo}
                };

                dbconn.ExecuteNonQuery(_sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Update current Bank detail by specified AutoID
        /// </summary>
        /// <param name="bank">Bank</param>
        public void UpdateLORREVEX(Bank bank, DbConnect dbconn)
        {
            // Update that also writes CHK_AC_NO_LEN and CHKACC_NO, again matching the row by its
            // surrogate [ID].
            string _sql = @"
UPDATE BANKMASTER
SET
[BANK_ID] = @Bankid,
[BANKNAME] = @Bankname,
[BANK_BRANCH] = @Bankbranch,
[BK_OFFICER] = @Bankofficer,
[PHONENUMBER] = @Phonenumber,
[FAXNUMBER] = @Faxnumber,
[COUNTRY] = @Country,
[ADDRESS1] = @Address1,
[ADDRESS2] = @Address2,
[ADDRESS3] = @Address3,
[ADDRESS4] = @Address4,
[CHK_AC_NO_LEN]=@CHK_AC_NO_LEN,CHKACC_NO =@CheckAccountNo,
[POSTALCODE] = @Postalcode" + (bank.Country.Name == "MALAYSIA" ? @"
,[IBG_BANKCODE] = @IBGBankCode " : "") + @"
WHERE
[ID] = @Id ";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                // Built with Add calls, which throw ArgumentException on a repeated key, so each
                // key may appear only once.
                param = new Dictionary<string, object>();
                param.Add(dbconn.ParamSyntax + "BankID", bank.ID);
                param.Add(dbconn.ParamSyntax + "BankName", bank.BankName);
                param.Add(dbconn.ParamSyntax + "BankBranch", bank.Bank_Branch);
                param.Add(dbconn.ParamSyntax + "BankOfficer", bank.Officer);
                param.Add(dbconn.ParamSyntax + "PhoneNumber", bank.Address.PhoneNumber);
                param.Add(dbconn.ParamSyntax + "FaxNumber", bank.Address.OfficeFax);
                param.Add(dbconn.ParamSyntax + "Country", bank.Address.Country.Name);
                param.Add(dbconn.ParamSyntax + "Address1", bank.Address.Address1);
                param.Add(dbconn.ParamSyntax + "Address2", bank.Address.Address2);
                param.Add(dbconn.ParamSyntax + "Address3", bank.Address.Address3);
                param.Add(dbconn.ParamSyntax + "Address4", bank.Address4);
                param.Add(dbconn.ParamSyntax + "PostalCode", bank.Address.Postal);
                param.Add(dbconn.ParamSyntax + "ID", bank.AutoID);
                param.Add(dbconn.ParamSyntax + "IBGBankCode", bank.IBG_BANKCODE);
                param.Add(dbconn.ParamSyntax + "CHK_AC_NO_LEN", bank.AccountNoLengh);
                param.Add(dbconn.ParamSyntax + "CheckAccountNo", bank.CheckAccountNo);

                dbconn.ExecuteNonQuery(_sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns CHK_AC_NO_LEN and BANKNAME for an exact BANK_ID, BANK_BRANCH and COUNTRY match;
        /// the caller reads the rows from the returned table.
        /// </summary>
        public DataTable GetAccountLenghtByBankIDAndBranch(BankMasterSetup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string _sql = @"SELECT CHK_AC_NO_LEN,BANKNAME FROM BANKMASTER WHERE BANK_ID=@BANK_ID AND BANK_BRANCH = @BANK_BRANCH AND COUNTRY = @COUNTRY";
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "COUNTRY", obj.COUNTRY},
                {dbconn.ParamSyntax + "BANK_ID", obj.BANK_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", obj.BANK_BRANCH},
            };

            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }

        /// <summary>
        /// Finds the branch rows of obj.BANK_ID that fit the start of obj.SETTLEMENT_AC_NO,
        /// choosing the matching rule by bank ID.
        /// </summary>
        public DataTable GetBranchCodeByAccNo(BankMasterSetup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string _sql = string.Empty;
            // For "7375" and "7199" the account prefix is matched inside CHKACC_NO;
            // SETTLEMENT_AC_NO must have at least three characters here, or Substring throws
            // ArgumentOutOfRangeException.
            if (obj.BANK_ID == "7375" || obj.BANK_ID == "7199")
            {
                // Four leading characters are used only when the ID is "7375" and the account
                // starts with "301": "3015678" gives the pattern '%3015%', while under "7199" the
                // same account gives '%301%'.
                if (obj.SETTLEMENT_AC_NO.Substring(0, 3) == "301" && obj.BANK_ID == "7375")
                    _sql = @"SELECT BANK_BRANCH FROM BankMaster WHERE BANK_ID=@BANKID AND CHKACC_NO LIKE '%'+Left(@ACC_NO,4)+'%'";
                else
                    _sql = @"SELECT BANK_BRANCH FROM BankMaster WHERE BANK_ID=@BANKID AND CHKACC_NO LIKE '%'+Left(@ACC_NO,3)+'%'";
            }
            else if (obj.BANK_ID == "7144")
            {
                // Here the prefix is matched in BANK_BRANCH with a leading zero: account "12345"
                // gives '%012%'.
                _sql = @"SELECT BANK_BRANCH FROM BankMaster WHERE BANK_ID=@BANKID AND BANK_BRANCH LIKE '%0'+Left(@ACC_NO,2)+'%'";
            }
            else if (obj.BANK_ID == "CASH" || obj.BANK_ID == "CHEQ")
            {
                // CASH and CHEQ return every branch row of that ID, whatever the account.
                _sql = @"SELECT BANK_BRANCH FROM BankMaster WHERE BANK_ID=@BANKID";
            }
            else
            {
                // Any other ID matches the first three account characters anywhere in BANK_BRANCH:
                // "12345" gives '%123%'.
                _sql = @"SELECT BANK_BRANCH FROM BankMaster WHERE BANK_ID=@BANKID AND BANK_BRANCH LIKE '%'+Left(@ACC_NO,3)+'%'";
            }
            // The same two parameters are supplied whichever rule was chosen.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "BANKID", obj.BANK_ID},
                {dbconn.ParamSyntax + "ACC_NO", obj.SETTLEMENT_AC_NO}
            };
            // Left and the string concatenation run in SQL Server, so the prefix is cut from the
            // parameter value on the server, not in C#.
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }
    }
}
