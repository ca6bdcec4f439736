/*
 * Runs fixed SQL Server queries that gather payroll bank-transfer data and IBG layout tables,
 * returning each result as a DataTable. Every method builds its SQL text, creates an empty
 * DataTable and passes it by ref with the caller's parameter dictionary to DbConnect.FillTable;
 * the class keeps no state between calls. Get lists transfer amounts per account for one employer
 * bank. The two OUTDSK_IBG methods read header and detail rows, and IBG_MBBMAS_Query splits each
 * employee's payout into bank, cash and cheque totals.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class IBGFileTransferDAL
    {
        public DataTable Get(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
          // param must hold a Query key, or the indexer throws KeyNotFoundException, and a null
          // value fails at ToString. Its text is pasted verbatim after the last WHERE condition
          // and before GROUP BY, so it must be empty or continue the clause, for example by
          // starting with AND.
          string query =@"SET NOCOUNT ON;

SELECT
    RTRIM(EMPLOYEE.EMP_NO) AS EMP_NO, RTRIM(EMP_NAME) AS EMP_NAME, ISNULL(NEW_IC, '') AS NEW_IC, ISNULL(OLD_IC, '') AS OLD_IC, BK.BANK_AC_NO,
    SUM(ISNULL(BK.TRAN_AMT, 0)) AS TRAN_AMT, ISNULL(IBG_ROUTE_CODE.IBG_ROUTE_CODE, '') AS IBG_ROUTE_CODE, EMPLOYEE.ER_BANK_CODE
FROM
    dbo.EMPLOYEE
    INNER JOIN EMP_BNK ON EMPLOYEE.EMP_NO = EMP_BNK.EMP_NO
    INNER JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO
    LEFT JOIN dbo.BANKTRX AS BK ON dbo.EMPLOYEE.EMP_NO = BK.EMP_NO AND BK.BANK_ID = EMP_BNK.BANK_ID
    LEFT JOIN BankMaster ON BK.BANK_ID = BankMaster.BANK_ID AND EMP_BNK.BANK_BRANCH = BankMaster.BANK_BRANCH
    LEFT JOIN EMPLOYER_BANK ON BankMaster.BANK_ID = EMPLOYER_BANK.BANK_ID AND BankMaster.BANK_BRANCH = EMPLOYER_BANK.BANK_BRANCH
    LEFT JOIN IBG_ROUTE_CODE ON IBG_ROUTE_CODE.BANK_CODE = EMPLOYER_BANK.BANK_ID AND IBG_ROUTE_CODE.IBG_CODE = BankMaster.IBG_BANKCODE
WHERE
    BK.PERIOD = @Period AND BK.CYCLE IN (SELECT * FROM dbo.GetCycle(@Cycle)) AND
    TRAN_AMT > 0 AND
    (BK.BANK_AC_NO IS NOT NULL AND BK.BANK_AC_NO <> '') AND (BK.BANK_ID <> 'CHEQ' AND BK.BANK_ID <> 'CASH') AND
    EMPSERV.PERIOD = @Period AND
    (EMPLOYER_BANK.ER_BANK_CODE = @EmployerBank OR EMPLOYER_BANK.ER_BANK_CODE IS NULL OR EMPLOYER_BANK.ER_BANK_CODE = '') AND
    dbo.EMPLOYEE.ER_BANK_CODE = @EmployerBank
    " + param["Query"].ToString() + @"
GROUP BY
    EMPLOYEE.EMP_NO, EMP_NAME, NEW_IC, OLD_IC, BK.BANK_AC_NO, IBG_ROUTE_CODE.IBG_ROUTE_CODE,
    EMP_BNK.BANK_ID, EMP_BNK.BANK_BRANCH, EMP_BNK.BANK_AC_NO, EMPLOYEE.ER_BANK_CODE
ORDER BY
    EMP_BNK.BANK_ID, EMP_BNK.BANK_BRANCH, EMP_BNK.BANK_AC_NO;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(query, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Returns every OUTDSK_IBG_H row sorted by its DESC column; the query has no placeholders,
        /// so param adds no filter.
        /// </summary>
        public DataTable Get_OUTDSK_IBG_H(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query = @"SET NOCOUNT ON;

SELECT * FROM dbo.OUTDSK_IBG_H ORDER BY [DESC];

SET NOCOUNT OFF;";
            DataTable dt = new DataTable();
            dbconn.FillTable(query, false, ref dt, param);

            return dt;
        }

        public DataTable OUTDSK_IBG_D_Get_By_CODE(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query = @"SET NOCOUNT ON;

SELECT * FROM dbo.OUTDSK_IBG_D WHERE CODE = @CODE

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(query, false, ref dt, param);

            return dt;
        }

        public DataTable IBG_MBBMAS_Query(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
            // For rows MBB 1000 and CASH 200 on one account, the pivot yields BANK 1000, CASH 200
            // and a null CHEQ. Only the pivot row whose account matches EMPLOYEE.BANK_AC_NO is
            // joined, so amounts on other account numbers are left out.
            string query = @"SET NOCOUNT ON;

SELECT 
    P_HTRX.PERIOD, 
    P_HTRX.EMPCODE,  
    SUM( BANKTRAX.BANK ) AS NETT_WAGE,  
    SUM( BANKTRAX.BANK ) AS BANKAMT, 
    SUM( BANKTRAX.CASH ) AS CASHAMT, 
    SUM( BANKTRAX.CHEQ ) AS CHEQAMT, 
    EMPLOYEE.EMP_NAME,  
    EMPLOYEE.PAY_GROUP,  
    EMPLOYEE.NEW_IC,  
    EMPLOYEE.OLD_IC,  
    EMPLOYEE.PASSPORT_NO,  
    EMPLOYEE.IS_BNK_OLD,  
    EMPLOYEE.TERMINATION_DATE,  
    EMPLOYEE.LAST_PAYMENT_DATE,  
    EMPLOYEE.HIRED_DATE,  
    EMPLOYEE.DEPARTMENT_CODE,  
    EMPLOYEE.COST_CENTRE_CODE,  
    EMPLOYEE.REFERENCE_NO,   
    EMPLOYEE.MOBILE_PHONE,   
    EMPLOYEE.EMAIL_AC_NO,   
    EMPLOYEE.NATIONAL_CODE,   
    EMPLOYEE.MARITAL_STATUS,   
    EMPLOYEE.ADDR1,   
    EMPLOYEE.ADDR2,   
    EMPLOYEE.ADDR3,   
    EMPLOYEE.POSTAL_CODE,  
    EMP_BNK.BANK_ID ,  
    EMP_BNK.BANK_AC_NO,  
    EMP_BNK.BANK_CODE ,  
    EMP_BNK.BANK_BRANCH,  
    PAY_BANK.BANK_ID ,  
    PAY_BANK.BANK_BRANCH,  
    SUM(EMP_BNK.[PERCENT]) AS [PERCENT]  
FROM
    EMPLOYEE
    INNER JOIN ( SELECT DISTINCT PERIOD, EMPCODE FROM P_HTRX WHERE CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)))P_HTRX ON EMPLOYEE.EMP_NO = P_HTRX.EMPCODE 
    INNER JOIN ( SELECT * FROM EMP_BNK)EMP_BNK ON EMPLOYEE.EMP_NO = EMP_BNK.EMP_NO 
    INNER JOIN 
    ( 
    SELECT 
        EMP_NO,BANK_AC_NO, CASH, CHEQ , BANK 
    FROM 
    ( 
        SELECT EMP_NO,BANK_AC_NO, TRAN_AMT, BANKID 
                FROM (SELECT  
	                    EMP_NO, 
	                    BANK_AC_NO, 
	                    TRAN_AMT, 
	                    BANKID = 
	                    CASE  
		                    WHEN BANK_ID = 'CASH' THEN 'CASH' 
		                    WHEN BANK_ID = 'CHEQ' THEN 'CHEQ' 
	                    ELSE 
		                    'BANK' END 
	                    FROM 
		                    BANKTRX WHERE PERIOD = @PERIOD AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) 
                   ) AS TBL 
    ) D 
    PIVOT 
    ( 
        SUM(TRAN_AMT) 
        FOR BANKID IN (CASH,CHEQ,BANK) 
    ) PIV 
    )BANKTRAX ON BANKTRAX.EMP_NO = EMPLOYEE.EMP_NO AND BANKTRAX.BANK_AC_NO = EMPLOYEE.BANK_AC_NO 
    INNER JOIN PAY_BANK ON PAY_BANK.BANK_ID = EMP_BNK.BANK_ID 
	WHERE 
       P_HTRX.PERIOD = @PERIOD 
    GROUP BY 
        P_HTRX.PERIOD,  
        P_HTRX.EMPCODE,  
        EMPLOYEE.EMP_NAME,  
        EMPLOYEE.PAY_GROUP,  
        EMPLOYEE.NEW_IC,  
        EMPLOYEE.OLD_IC,  
        EMPLOYEE.PASSPORT_NO,  
        EMPLOYEE.IS_BNK_OLD,  
        EMPLOYEE.TERMINATION_DATE,  
        EMPLOYEE.LAST_PAYMENT_DATE,  
        EMPLOYEE.HIRED_DATE,  
        EMPLOYEE.DEPARTMENT_CODE,  
        EMPLOYEE.COST_CENTRE_CODE,  
        EMPLOYEE.REFERENCE_NO,  
        EMPLOYEE.MOBILE_PHONE,  
        EMPLOYEE.EMAIL_AC_NO,  
        EMPLOYEE.NATIONAL_CODE,  
        EMPLOYEE.MARITAL_STATUS,  
        EMPLOYEE.ADDR1,  
        EMPLOYEE.ADDR2,  
        EMPLOYEE.ADDR3,  
        EMPLOYEE.POSTAL_CODE, 
        EMP_BNK.BANK_ID , 
        EMP_BNK.BANK_AC_NO, 
        EMP_BNK.BANK_CODE , 
        EMP_BNK.BANK_BRANCH, 
        PAY_BANK.BANK_ID , 
        PAY_BANK.BANK_BRANCH 
SET NOCOUNT OFF;";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(query, false, ref dt, param);

            return dt;
        }
    }
}
