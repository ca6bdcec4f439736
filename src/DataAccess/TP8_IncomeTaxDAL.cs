/*
 * Loads the figures and settings needed for an income-tax report from payroll tables, keyed by the
 * period and company code carried in a Linkobject. Company details come from PAYPARA1, selected by
 * the year taken from the period's first four characters. Withheld tax is the INCO deduction in
 * P_DTRXAW, which is summed against gross wages from P_HTRX, either overall, per employee or per
 * tenure-service code. Several queries append the caller's WageQuery, UQuery and XQuery text
 * verbatim, so those fragments must be valid SQL continuations. The class also reads a user's
 * USERACCESS row and saves that user's file path. Only the two summing methods roll back dbconn's
 * transaction on failure; the rest just rethrow.
 */
using System;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class TP8_IncomeTaxDAL
    {
        public TP8_IncomeTaxDAL()
        { }

        /// <summary>
        /// Returns the withheld-tax total for one period. It takes the absolute value of the summed
        /// INCO amounts for the company, plus rows whose company code is blank or 'NONE'. For
        /// example, amounts of -100 and -50 sum to -150, which is returned as 150.
        /// </summary>
        public double LoadGrossByCompanyAndPeriod(Linkobject linkObj, DbConnect dbconn)
        {
            double loadvalue = 0;
            // Period and company code are placed inside quotes in the text, with each single quote
            // doubled. Each extra filter is appended on a new line only when it is not empty.
            string sqlString = "SELECT ABS(SUM(ISNULL(AMOUNT,0)))AS AMT FROM P_DTRXAW LEFT JOIN EMPLOYEE\r\n " +
                                "ON EMPLOYEE.EMP_NO=P_DTRXAW.EMPCODE\r\n WHERE ALLW_DED_CODE='INCO'" +
                                "AND PERIOD='" + linkObj.Period.ToString().Trim().Replace("'", "''") + "'\r\n " +
                                "AND (COMPANY_CODE='" + linkObj.CCode.ToString().Trim().Replace("'", "''") + "'" +
                                "OR COMPANY_CODE='' OR COMPANY_CODE='NONE')" +
                                "" + (linkObj.WageQuery == "" ? "" : "\r\n " + linkObj.WageQuery + "") + "" +
                                "" + (linkObj.UQuery == "" ? "" : "\r\n " + linkObj.UQuery + "") + "" +
                                "" + (linkObj.XQuery == "" ? "" : "\r\n " + linkObj.XQuery + "") + "";
            try
            {
                dbconn.ExecuteScalar(sqlString, true, ref loadvalue);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // Rolls back the whole caller transaction before rethrowing, so any earlier
                // uncommitted work on dbconn is lost too.
                dbconn.TransRollback();
                throw ex;
            }
            return loadvalue;
        }

        public DataTable LoadTransValuebyCompanyandStatutoryCode(Linkobject linkObj, DbConnect dbconn)
        {
            DataTable dtTransValue = new DataTable();

            // Period must have at least four characters or Substring throws; a period of "202403"
            // gives the year "2024".
            string Year = linkObj.Period.ToString().Trim().Substring(0, 4);
            // Returns the company's tax number for that year as a one-column table named
            // TransValue.
            string SqlString = "SELECT CINCOME_TAX_NO AS TransValue \r\n FROM PAYPARA1 WHERE YEAR=@YEAR";
            SqlString = SqlString.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, Object> param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "YEAR", Year}
            };
            try
            {
                dbconn.FillTable(SqlString, dbconn.dbTrans, dtTransValue, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTransValue;
        }

        public string LoadNamebyCode(Linkobject linkObj, DbConnect dbconn)
        {
            string Total = "";

            string Year = linkObj.Period.ToString().Trim().Substring(0, 4);
            // The year is quoted with its single quotes doubled rather than bound as a parameter.
            string SqlString = "SELECT RTRIM(COMPANY) AS COMPANY FROM PAYPARA1 WHERE YEAR='" + Year.Replace("'", "''") + "'";
            try
            {
                // Total keeps its empty-string start value unless ExecuteScalar assigns a result.
                dbconn.ExecuteScalar(SqlString, dbconn.dbTrans, ref Total);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Total;
        }

        public DataTable LoadAddressByCompamy(Linkobject linkObj, DbConnect dbconn)
        {
            DataTable dtTransValue = new DataTable();

            string Year = linkObj.Period.ToString().Trim().Substring(0, 4);
            // Address2 is CADDR2 with trailing spaces removed, joined directly to CADDR3 with no
            // separator.
            string SqlString = "SELECT CADDR1 AS Address1,(RTRIM(CADDR2) + CADDR3)as Address2 ,CTEL_NO as OFFICEPHONE,\r\n CEMAIL_NO AS OFFICEMAIL\r\n FROM PAYPARA1 WHERE YEAR=@YEAR";
            SqlString = SqlString.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, Object> param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "YEAR", Year}
            };
            try
            {
                dbconn.FillTable(SqlString, dbconn.dbTrans, dtTransValue, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTransValue;
        }

        /// <summary>
        /// Returns every USERACCESS column for the token's user, as one table.
        /// </summary>
        public DataTable getUserAccess(LinkToken linkToken, DbConnect dbconn)
        {
            DataTable dtTransValue = new DataTable();

            string SqlString = "SELECT * " +
                               "\r\n FROM USERACCESS WHERE USERID=@USERID";
            SqlString = SqlString.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, Object> param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "USERID", Convert.ToString(linkToken.User)}
            };
            try
            {
                dbconn.FillTable(SqlString, dbconn.dbTrans, dtTransValue, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtTransValue;
        }

        public DataTable Load_Daftar_Bukti_PPh_2126(Linkobject linkObj, DbConnect dbconn)
        {
            // NOMOR2 zero-pads the row number to six characters: row 5 gives '00000'+'5', which is
            // '000005', and row 12 gives '0000'+'12', which is '000012'. CODEPAJAK turns a tenure
            // service of 'NONE' or NULL into ''. BRUTO sums gross wage, DIPOTONG is the absolute
            // summed INCO amount, and KODENEGARA is the mapped code for the employee's
            // nationality.
            string sqlString = " SELECT  CASE \r\n WHEN(CONVERT(ROWNUM(), SQL_INTEGER) > 9)\r\n THEN RIGHT('0000' + CAST(ROWNUM()AS SQL_VARCHAR(6)), 6) \r\n ELSE RIGHT('00000' + CAST(ROWNUM()AS SQL_CHAR(1)), 6) \r\n END AS NOMOR2,''AS NOMOR,"
                            + " INCOME_TAX_AC_NO as NPWP,EMP_NAME,EMPLOYEE.EMP_NO,"
                            + " \r\n CASE TENURE_SERV\r\n WHEN 'NONE' THEN ''"
                            + "\r\n ELSE ISNULL(TENURE_SERV,'')"
                            + "\r\n END AS CODEPAJAK,"
                            + "\r\n ISNULL(SUM(GROSS_WAGE),0)  AS BRUTO,\r\n ISNULL(abs(SUM(AMOUNT)),0) AS DIPOTONG,\r\n"
                            + " (SELECT MAPCODE FROM CODE WHERE CODE = EMPLOYEE.NATIONAL_CODE AND CODE.CATEGORY = 'NAT') AS KODENEGARA \r\n"
                            + " FROM EMPLOYEE\r\n"
                            + " LEFT JOIN EMPLOYMT E2 ON EMPLOYEE.EMP_NO = E2.EMP_NO\r\n"
                            + " LEFT JOIN P_HTRX P ON P.EMPCODE = EMPLOYEE.EMP_NO AND P.EMPCODE = E2.EMP_NO\r\n"
                            + " LEFT JOIN P_DTRXAW PD ON P.EMPCODE = PD.EMPCODE AND P.PERIOD = PD.PERIOD\r\n"
                            + " WHERE (COMPANY_CODE = @COMPANY_CODE OR COMPANY_CODE='' OR COMPANY_CODE='NONE')\r\n"
                            + " AND P.PERIOD = @PERIOD "
                            + "AND PD.ALLW_DED_CODE = 'INCO'"

                            + "" + (linkObj.WageQuery == "" ? "" : "\r\n " + linkObj.WageQuery + "") + ""
                            + "" + (linkObj.UQuery == "" ? "" : "\r\n " + linkObj.UQuery + "") + ""
                            + "" + (linkObj.XQuery == "" ? "" : "\r\n " + linkObj.XQuery + "") + ""

                            + "\r\n GROUP BY INCOME_TAX_AC_NO, EMP_NAME, EMPLOYEE.EMP_NO, TENURE_SERV, KODENEGARA \r\n"
                            + " HAVING SUM (GROSS_WAGE)>0 ORDER BY EMP_NAME";
            sqlString = sqlString.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, Object> param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "COMPANY_CODE", linkObj.CCode.ToString().Trim()},
                {dbconn.ParamSyntax + "PERIOD", linkObj.Period.ToString().Trim()}
            };
            DataTable dtPaySetupPara = new DataTable();
            try
            {
                dbconn.FillTable(sqlString, dbconn.dbTrans, dtPaySetupPara, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtPaySetupPara;
        }

        public DataTable LoadGrossWageandIncobyTenureServiceandQueryandPeriod(Code tenureService, Linkobject linkobj, DbConnect dbconn)
        {
            DataTable dtOut = new DataTable();

            // Returns one row: the count of distinct employees with the given tenure-service code,
            // their summed gross wage and their absolute summed INCO. Header rows count only when
            // CPF_WAGE is non-zero. The inner join also requires EMPLOYMT.EMP_NO to equal both
            // left-joined codes, so an employee without both a matching header row and an INCO row
            // is dropped.
            string sql = "select count(distinct EMPLOYEE.EMP_NO)as employeecount,\r\n"
            + " isnull(sum(ph.GROSS_WAGE), 0) as GrossWage,\r\n"
            + " isnull(abs(sum(P_DTRXAW.AMOUNT)), 0) as Inco\r\n"
            + " from EMPLOYEE\r\n"
            + " left join P_HTRX ph on ph.EMPCODE = EMPLOYEE.emp_no "
            + " AND ph.PERIOD = @PERIOD AND ph.CPF_WAGE<>0\r\n"
            + " left join P_DTRXAW on P_DTRXAW.EMPCODE = EMPLOYEE.EMP_NO "
            + "and P_DTRXAW.PERIOD = @PERIOD "
            + "AND P_DTRXAW.ALLW_DED_CODE = 'INCO'\r\n"
            + " inner join " +
            " EMPLOYMT on EMPLOYMT.EMP_NO = EMPLOYEE.EMP_NO and\r\n EMPLOYMT.EMP_NO = PH.EMPCODE " +
             "AND EMPLOYMT.EMP_NO = P_DTRXAW.EMPCODE" +
            "\r\n AND EMPLOYMT.TENURE_SERV = @TENURE_SERV\r\n "
            + "" + linkobj.UQuery + "\r\n "
             + "" + linkobj.XQuery;
            // These fragments extend the inner join's ON clause, not the WHERE clause. "Y" adds
            // EMP_NO='', which keeps only blank employee numbers. "Q" excludes every employee
            // matched by the WQuery filter. Any other value adds nothing.
            switch (linkobj.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from \r\n"
                        + " EMPLOYEE where EMP_NO<>'' " + linkobj.WQuery + ")";
                    break;
            }
            // Keeps employees with no last payment date, or whose last payment is after the start
            // date of their pay group's run for this period.
            sql = sql + "\r\n where LAST_PAYMENT_DATE is NULL or\r\n"
                     + " LAST_PAYMENT_DATE > (select top 1 START_DATE from PGRP_TRX B where B.PERIOD = @PERIOD"
                     + " and B.PAY_GROUP = EMPLOYEE.PAY_GROUP)";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, Object> param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "PERIOD", linkobj.Period.ToString().Trim()},
                {dbconn.ParamSyntax + "TENURE_SERV", tenureService.CODE ?? ""}
            };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dtOut, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {

            }

            return dtOut;
        }

        public DataTable SavePath(Linkobject linkObj, DbConnect dbconn, string user)
        {
            DataTable dtPaySetupPara = new DataTable();

            // Sets the file path for one user. The UPDATE runs through FillTable, and the table it
            // fills is returned.
            string sqlString = "UPDATE USERACCESS SET FILEPATH=@FILEPATH WHERE UserID=@UserID";
            sqlString = sqlString.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, Object> param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "FILEPATH", linkObj.Path.ToString().Trim()},
                {dbconn.ParamSyntax + "UserID", user ?? ""}
            };
            try
            {
                dbconn.FillTable(sqlString, dbconn.dbTrans, dtPaySetupPara, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dtPaySetupPara;
        }
    }
}
