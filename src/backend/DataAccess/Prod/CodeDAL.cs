/*
 * Reads and writes rows of the CODE lookup table, where each row is identified by a category and a
 * code and carries a description, an active flag and optional group, salary, pay-group and mapping
 * columns. It also maintains OCCU_MAP, whose rows link one code to others under a map type. Most
 * methods follow one path. They write SQL with '@' placeholders and replace each '@' with the
 * connection's ParamSyntax. They fill a dictionary whose keys are built the same way, hand both to
 * a DbConnect call, and turn a non-empty ErrMsg into an exception. The last group of methods lets
 * CustomSqlBuilder and ObjectModelCollectionHelper produce the SQL and its parameters instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.Class;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Opens no connection of its own: every method receives the DbConnect to use, so the caller
    /// owns the connection, its transaction and its lifetime. The only per-instance state is the
    /// param dictionary, so one instance should serve one call at a time.
    /// </summary>
    public class CodeDAL
    {
        /// <summary>
        /// Parameter dictionary shared by the methods below. Its keys are ParamSyntax plus a
        /// placeholder name, so they equal the placeholders after the '@' replacement. Each method
        /// that uses it assigns a new dictionary before running, and most set it back to null in a
        /// finally block. As a result, no call ever binds values left by an earlier one.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "CODE";

        /// <summary>
        /// Constructor
        /// </summary>
        public CodeDAL()
        {
        }

        /// <summary>
        /// Prepares a column name for use inside square brackets in an ORDER BY clause. Each ']' is
        /// doubled so the bracketed identifier cannot close early. For example, SORTBY "A]B"
        /// becomes [A]]B], which SQL Server reads as the single column name A]B. A null name
        /// returns null, and the concatenation around it then produces empty brackets.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Inserts a code row with only code, category, description, active flag and group code
        /// filled in; every other column gets whatever the table supplies by default. The category
        /// value is read through code.Category.Code, so Category must be set on the Code object.
        /// </summary>
        public void InsertCodeandCategoryandIsActiveandGroupCode(Code code, DbConnect dbconn)
        {
            string cmd = @"INSERT INTO CODE
(
[Code],
[category],
[desc],
[IsActive],
[GROUPCODE]
)
Values
(
@Code,
@category,
@desc,
@IsActive,
@GROUPCODE
) ";
            // Converts every '@' in the text to the provider's parameter marker, so the text may
            // hold no literal '@' except at placeholders. For example, with a ParamSyntax of ':'
            // the placeholder @Code becomes :Code, which is exactly the key ':' + "Code" built
            // below.
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            // Keys are built from the same ParamSyntax, so each one equals a converted
            // placeholder. Renaming a placeholder in the SQL without renaming its key here leaves
            // that placeholder unbound.
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "Code",code.Value},
                {dbconn.ParamSyntax + "category",code.Category.Code},
                {dbconn.ParamSyntax + "desc",code.Description},
                {dbconn.ParamSyntax + "IsActive",code.IsActive},
                {dbconn.ParamSyntax + "GROUPCODE",code.GroupCode}

			};

            try
            {
                // Passes the connection's current transaction object, so the insert takes part in
                // whatever transaction the caller has begun on dbconn.
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
                // DbConnect leaves a failure message in ErrMsg, so a non-empty trimmed message is
                // raised here as an exception; this gives callers a single failure path. ErrMsg
                // must not be null, since Trim is called on it before the emptiness test.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure alike, so the dictionary never outlives the call.
                param = null;
            }
        }

        /// <summary>
        /// Sets only APY_MSG, and only on the row whose ID equals code.ID. An ID that matches no
        /// row simply leaves the table unchanged.
        /// </summary>
        public void UpdateApyMsgbyID(Code code,DbConnect dbconn)
        {
            string cmd = @"Update CODE
set
[APY_MSG]=@APY_MSG
where
[ID]=@ID";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
			{
                {dbconn.ParamSyntax + "APY_MSG",code.ApyMsg},
				{dbconn.ParamSyntax + "ID",code.ID}
                
			};

            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Returns the right-trimmed description of the row matching both code.Value and the
        /// category code. The lookup uses Value, whereas several methods below key on the CODE
        /// property instead.
        /// </summary>
        public string LoadDescriptionbyCodeandCategory(Code code, DbConnect dbconn)
        {
            string cmd = @"SELECT
RTRIM([DESC]) [DESC]
FROM CODE
WHERE
[CODE]=@code
AND
[CATEGORY]=@category";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            // Starts as an empty string and is passed by ref, so the caller receives "" whenever
            // ExecuteScalar leaves it unchanged.
            string description = "";
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "code",code.Value},
                {dbconn.ParamSyntax + "category",code.Category.Code}
			};

            try
            {
                dbconn.ExecuteScalar(cmd, dbconn.dbTrans, ref description, param);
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
            return description;
        }

        /// <summary>
        /// Matches CODE against code.Value and then requires either completion column to match its
        /// own value. The parentheses around the OR are needed. Without them, AND would bind
        /// tighter, and any row whose CODE_COMPLETE2 matched would qualify whatever its code.
        /// </summary>
        public string LoadDescriptionbyCodeandCodeComplete1orCodeComplete2(Code code, DbConnect dbconn)
        {
            string cmd = @"SELECT
RTRIM([DESC]) [DESC]
FROM CODE
WHERE
[CODE]=@code
AND
(
Code_Complete1 = @Code_Complete1
or
Code_Complete2=@Code_Complete2
)";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            string description = "";
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "code",code.Value},
                {dbconn.ParamSyntax + "Code_Complete1",code.CodeComplete1},
                {dbconn.ParamSyntax + "Code_Complete2",code.CodeComplete2}
			};

            try
            {
                dbconn.ExecuteScalar(cmd, dbconn.dbTrans, ref description, param);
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
            return description;
        }

        /// <summary>
        /// Returns PAYGROUP for one code in the fixed category 'CAT'. Only the code is a parameter;
        /// the category is literal text in the query.
        /// </summary>
        public string GetPayGroupByCategory(Code code, DbConnect dbconn)
        {
            string cmd = "SELECT PAYGROUP FROM CODE WHERE CODE=@CODE AND CATEGORY='CAT'";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            string paygroup = "";

            // ParamSyntax + tablename evaluates to ParamSyntax + "CODE", the converted form of the
            // @CODE placeholder.
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + tablename,code.Value}
			};

            try
            {
                dbconn.ExecuteScalar(cmd, dbconn.dbTrans, ref paygroup, param);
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
            return paygroup;

        }

        /// <summary>
        /// Reads every column of every CODE row. The text has no placeholders, so it is sent as
        /// written and no dictionary is built.
        /// </summary>
        public System.Data.DataTable Load(DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"Select
*
From CODE";
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable);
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
            return dbtable;
        }

        /// <summary>
        /// DISTINCT removes rows that repeat both Code and Desc within the category. A code stored
        /// twice with the same description appears once, while a code with two different
        /// descriptions still appears twice.
        /// </summary>
        public DataTable LoadCodeandDescriptionbyCategoryCode(BO.Category category, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"Select
distinct
[Code],
[Desc]  From CODE
Where
Category=@Category";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", category.Code);
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;
        }

        /// <summary>
        /// Filters only by category, with the same text and binding as
        /// LoadCodeandDescriptionbyCategory. CODE is right-trimmed and DESC is trimmed on both
        /// sides, so padded values compare and display cleanly.
        /// </summary>
        public DataTable LoadCodeandDescriptionbyCategoryandIsActive(Code code, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"select
rtrim([CODE]) CODE,
RTRIM(LTRIM([DESC]))[DESC]
from CODE
where
[CATEGORY] =@Category";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category",code.Category.Code);
            

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans,dbtable, param);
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
            return dbtable;

        }

        /// <summary>
        /// Returns trimmed code and description pairs for code.Category.Code. Rows are neither
        /// de-duplicated nor sorted.
        /// </summary>
        public DataTable LoadCodeandDescriptionbyCategory(Code code, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"select
rtrim([CODE]) CODE,
RTRIM(LTRIM([DESC]))[DESC]
from CODE
where
[CATEGORY] =@Category";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", code.Category.Code);


            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        /// <summary>
        /// Narrows the category list to one code. The code is read from code.CODE rather than
        /// code.Value, so callers must set that property.
        /// </summary>
        public DataTable LoadCodeandDescriptionbyCategoryandCode(Code code, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"select
rtrim([CODE]) CODE,
RTRIM(LTRIM([DESC]))[DESC]
from CODE
where
[CATEGORY] =@Category
and
[CODE]=@Code";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", code.Category.Code);
            param.Add(dbconn.ParamSyntax + "Code", code.CODE);

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        /// <summary>
        /// A row is returned only when its category, IsActive and COMPANY_CODE all equal the
        /// corresponding fields of the Code object. All three are bound parameters.
        /// </summary>
        public DataTable LoadCodeandDescriptionbyCategoryandIsActiveByCompanyCode(Code code, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"select
rtrim([CODE]) CODE,
RTRIM(LTRIM([DESC]))[DESC]
from CODE
where
[CATEGORY] =@Category
and
[IsActive]=@IsActive AND COMPANY_CODE=@COMPANY_CODE";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", code.Category.Code);
            param.Add(dbconn.ParamSyntax + "IsActive", code.IsActive);
            param.Add(dbconn.ParamSyntax + "COMPANY_CODE", code.COMPANY_CODE);


            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        /// <summary>
        /// Same filter as the method above minus the active flag, so inactive codes of the company
        /// are included.
        /// </summary>
        public DataTable LoadCodeandDescriptionbyCategoryByCompanyCode(Code code, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"select
rtrim([CODE]) CODE,
RTRIM(LTRIM([DESC]))[DESC]
from CODE
where
[CATEGORY] =@Category
and
COMPANY_CODE=@COMPANY_CODE";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", code.Category.Code);
            param.Add(dbconn.ParamSyntax + "COMPANY_CODE", code.COMPANY_CODE);


            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        public DataTable LoadCodeandDescriptionbyCategoryandIsActiveAndMapCode(Code code, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            // Joins CODE to OCCU_MAP and keeps only codes that appear as MAP_CODE2 of a mapping
            // with MAP_CODE1 equal to code.MapFor and the given map type. The active test is the
            // literal 1 in the text. Example: mappings (E1, C1, T) and (E1, C2, T) with MapFor E1
            // and MapType T return C1 and C2, provided both are active in the category.
            string cmd = @" SELECT 
 RTRIM([CODE]) CODE, 
 RTRIM(LTRIM([DESC]))[DESC] 
 FROM CODE c, OCCU_MAP om 
 WHERE [CATEGORY] =@Category AND [ISACTIVE]= 1 
 AND om.MAP_CODE1=@EMPTYPE 
 AND om.MAP_TYPE = @MAPTYPE 
 AND c.CODE = om.MAP_CODE2 ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", code.Category.Code);
            param.Add(dbconn.ParamSyntax + "IsActive", code.IsActive);
            param.Add(dbconn.ParamSyntax + "EMPTYPE", code.MapFor);
            param.Add(dbconn.ParamSyntax + "MAPTYPE", code.MapType);

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        /// <summary>
        /// The inner DISTINCT yields one row per code and description pair, and ROW_NUMBER then
        /// numbers those pairs within each code as RCOUNT. Example: code A with descriptions X and
        /// Y gives two rows, RCOUNT 1 and 2; code B with one description gives RCOUNT 1. A caller
        /// keeping RCOUNT = 1 therefore gets one row per code. The window orders by CODE, which is
        /// identical inside each partition, so the query does not fix which description gets 1.
        /// </summary>
        public DataTable LoadDistinctCodeAndDescription(Code code, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"SELECT *,
 ROW_NUMBER() OVER(PARTITION BY CODE ORDER BY CODE DESC) AS RCOUNT  FROM(
 SELECT
DISTINCT
RTRIM(CODE) CODE,
RTRIM(LTRIM([DESC]))[DESC]
FROM CODE
WHERE
CATEGORY=@CATEGORY) A ORDER BY CODE";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", code.Category.Code);

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        /// <summary>
        /// Same text as LoadCodeandDescriptionbyCategoryCode apart from layout, so both return
        /// identical distinct code and description pairs.
        /// </summary>
        public System.Data.DataTable LoadCodebyCategoryCode(BO.Category category, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"Select
distinct
[Code],
[Desc]
From CODE
Where
Category=@Category ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", category.Code);

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;
        }

        /// <summary>
        /// Returns rows unaltered except APY_MSG, which is right-trimmed. ID is included, which is
        /// the key UpdateApyMsgbyID needs to write a message back.
        /// </summary>
        public DataTable LoadIDandCodeandDescriptionandApyMsgbyCategoryCode(BO.Category category, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"Select
ID,
Code,
[Desc],
RTRIM(APY_MSG)APY_MSG
From CODE
Where
Category=@Category ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", category.Code);

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;
        }

        

        /// <summary>
        /// Finds the category of a row where the given value equals CODE_COMPLETE1 or
        /// CODE_COMPLETE2; the same placeholder is used in both tests. TOP 1 returns at most one
        /// row. With no ORDER BY, the query does not decide which row wins when several match.
        /// </summary>
        public DataTable LoadCategorybyCodeandCodeComplete1orCodeComplete2(string ColumnName, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"Select
TOP 1
RTRIM(CATEGORY) CATEGORY
From CODE
Where
[CODE_COMPLETE1] = @ColumnName 
OR
[CODE_COMPLETE2] = @ColumnName";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "ColumnName", ColumnName);

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dbtable;
        }

        public int LoadDataByDynamic(Code obj, DbConnect dbconn)
        {
            int ID = 0;

            string cmd = @"SELECT COUNT(*) FROM " + obj.sTblName + " WHERE " + obj.sColumnName + "=@COLUMNNAME OR " + obj.sColumnName2 + "=@COLUMNNAME2";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
			{
                {dbconn.ParamSyntax + "COLUMNNAME", obj.CODE},
                {dbconn.ParamSyntax + "COLUMNNAME2", obj.CODE}
			};

            try
            {
                dbconn.ExecuteScalar(cmd, dbconn.dbTrans, ref ID, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ID;

        }

        /// <summary>
        /// Returns how many CODE rows hold this code in this category, so 0 means the pair is
        /// unused. The dictionary is built before the '@' replacement. The order does not matter
        /// because its keys already carry ParamSyntax and do not depend on the text.
        /// </summary>
        public int LoadByCodeAndCategory(Code obj, DbConnect dbconn)
        {
            string cmd = "SELECT COUNT(*) FROM CODE WHERE CODE=@CODE AND CATEGORY=@CATEGORY";
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + tablename, obj.CODE},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category.Code}
			};
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            int ID = 0;

            try
            {
                dbconn.ExecuteScalar(cmd, dbconn.dbTrans, ref ID, param);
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
            return ID;
        }

        public int LoadByDescAndCategory(Code obj, DbConnect dbconn)
        {
            // Counts rows of the category whose description equals obj.DESC exactly. [DESC] must
            // stay bracketed because DESC is a reserved word in SQL.
            string cmd = "SELECT COUNT(*) FROM CODE WHERE [DESC]=@DESC AND CATEGORY=@CATEGORY";
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax+"DESC",obj.DESC},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category.Code}
			};
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            int ID = 0;

            try
            {
                dbconn.ExecuteScalar(cmd, dbconn.dbTrans, ref ID, param);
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
            return ID;
        }

        /// <summary>
        /// Builds the category listing in one of two shapes and returns it sorted by the escaped
        /// SORTBY column. The default shape has a fixed column list plus these optional parts:
        /// PERCENTS only for CustomizedCompany CHEERS; METHOD and SOCSO_CODE only for COUNTRY
        /// MALAYSIA; and an ISACTIVE='1' filter only when IsActive is 10. The TORVINEX shape adds
        /// TIMEKEEPER, keeps the MALAYSIA columns and has no active filter.
        /// </summary>
        public IDataReader LoadALLByCategory(Code obj, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            // Example: COUNTRY MALAYSIA, any other company and IsActive 10 give the fixed columns
            // plus METHOD and SOCSO_CODE, with WHERE CATEGORY = @CATEGORY AND ISACTIVE='1'. With
            // IsActive 1 the filter is dropped and inactive rows are listed too. Each optional
            // column starts with a line break and a comma, so it always follows ALLOW_CODE
            // cleanly.
            string cmd = @" SELECT ID, RTRIM(CODE)CODE,RTRIM([DESC])[DESC],GROUPCODE,ISACTIVE,IS_XMONTH,PAYGROUP, 
 MINSAL,MAXSAL,COMPANY_CODE,APY_MSG,MAPCODE,MAPFIELD,ALLOW_CODE " +
            (obj.CustomizedCompany == "CHEERS" ? "\r\n,PERCENTS" : "") + (obj.COUNTRY == "MALAYSIA" ? "\r\n,METHOD" : "") +
            (obj.COUNTRY == "MALAYSIA" ? "\r\n,SOCSO_CODE" : "") + @"
 FROM CODE
 WHERE CATEGORY = @CATEGORY " + (obj.IsActive == 10 ? " AND ISACTIVE='1'" : "") + @"  ORDER BY [" + EscapeIdentifier(obj.SORTBY) + "]";

            // Runs after the default text is built and replaces it completely. Neither the CHEERS
            // column nor the IsActive filter ever reaches a TORVINEX query.
            if (obj.CustomizedCompany == "TORVINEX")
            {
                cmd = @" SELECT ID, RTRIM(CODE)CODE,RTRIM([DESC])[DESC],GROUPCODE,ISACTIVE,IS_XMONTH,PAYGROUP, 
 MINSAL,MAXSAL,COMPANY_CODE,APY_MSG,MAPCODE,MAPFIELD,ALLOW_CODE,TIMEKEEPER " + (obj.COUNTRY == "MALAYSIA" ? "\r\n,METHOD" : "") + (obj.COUNTRY == "MALAYSIA" ? "\r\n,SOCSO_CODE" : "") + @"
 FROM CODE
 WHERE CATEGORY = @CATEGORY   ORDER BY [" + EscapeIdentifier(obj.SORTBY) + "]";
            }

            // Placed after the company branch so whichever text was chosen gets its placeholder
            // converted.
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "CATEGORY",obj.Category.Code}
			};

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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

            // All rows are already loaded into dbtable, so the returned reader walks an in-memory
            // table and keeps no database resource open.
            return dbtable.CreateDataReader();

        }

        /// <summary>
        /// Loads whole rows for one code and category, binding obj.CODE through the tablename-based
        /// key. The rows are returned as a reader over the buffered table.
        /// </summary>
        public IDataReader Load(Code obj, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            string cmd = "SELECT * FROM CODE WHERE CODE=@CODE AND CATEGORY=@CATEGORY";
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + tablename, obj.CODE},
                {dbconn.ParamSyntax + "CATEGORY" ,obj.Category.Code}
			};
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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

            return dbtable.CreateDataReader();
        }

        /// <summary>
        /// Returns every column of the row with obj.ID. An ID that matches nothing gives a table
        /// with no rows.
        /// </summary>
        public DataTable LoadDataByID(Code obj, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            string cmd = @" SELECT * FROM CODE WHERE ID=@ID";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax+"ID",obj.ID}
            };
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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

            return dbtable;
        }

        /// <summary>
        /// Compares CODE with LIKE, so obj.CODE carries its own wildcards. 'A%' finds every code
        /// starting with A, while a value without % or _ acts as an exact match. Results stay
        /// within the category and are ordered by the escaped SORTBY column.
        /// </summary>
        public IDataReader SearchByCode(Code obj, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"
 SELECT ID, 
 RTRIM(CODE)CODE,RTRIM([DESC])[DESC],
 GROUPCODE,
 ISACTIVE,
 IS_XMONTH,
 PAYGROUP,
 MINSAL,
 MAXSAL,COMPANY_CODE 
 FROM CODE
 WHERE 
 [CODE] LIKE @CODE AND CATEGORY=@CATEGORY  ORDER BY [" + EscapeIdentifier(obj.SORTBY) + "]";

            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + tablename,obj.CODE},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category.Code}
			};
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable.CreateDataReader();
        }

        /// <summary>
        /// Same shape as SearchByCode but applies LIKE to the description. For example, '%LEAVE%'
        /// finds every description of the category containing LEAVE.
        /// </summary>
        public IDataReader SearchByDesc(Code obj, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"
 SELECT ID, 
 RTRIM(CODE)CODE,RTRIM([DESC])[DESC],
 GROUPCODE,
 ISACTIVE,
 IS_XMONTH,
 PAYGROUP,
 MINSAL,
 MAXSAL,COMPANY_CODE 
 FROM CODE
 WHERE 
 [DESC] LIKE @DESC AND CATEGORY=@CATEGORY   ORDER BY [" + EscapeIdentifier(obj.SORTBY) + "]";
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax+"DESC",obj.DESC},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category.Code}
			};
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable.CreateDataReader();

        }

        /// <summary>
        /// Reads the maximum and minimum salary of one code in the fixed category 'SAL', keyed by
        /// obj.Value. The overloads taking a string, or nothing at all, read the same columns for a
        /// given code or for every SAL code.
        /// </summary>
        public DataTable CheckSalaryRange(Code obj, DbConnect dbconn)
        {
            string cmd = @"SELECT MAXSAL,MINSAL FROM CODE WHERE CODE=@CODE AND CATEGORY='SAL'";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + tablename,obj.Value}
			};
            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns group code and both completion columns, each right-trimmed, for one code and
        /// category. These are the three columns that UpdateGroupCode writes.
        /// </summary>
        public DataTable GetCodeCompleteByCodeAndCategory(Code obj, DbConnect dbconn)
        {
            string cmd = @"SELECT
 RTRIM(GROUPCODE) GROUPCODE, RTRIM(CODE_COMPLETE1)CODE_COMPLETE1, RTRIM(CODE_COMPLETE2)CODE_COMPLETE2
 FROM CODE
 WHERE
 [CODE] = @Code 
 AND
 [CATEGORY] = @Category";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "Code",obj.CODE},
                {dbconn.ParamSyntax + "Category",obj.Category.Code}
			};
            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public void InsertTORMENEX(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 INSERT INTO 
 CODE( 
 [CODE], 
 [DESC], 
 [CATEGORY], 
 [ISACTIVE], 
 [PAYGROUP], 
 [GROUPCODE], 
 [CODE_COMPLETE1], 
 [CODE_COMPLETE2] " + (obj.Category.Code == "BIC" ? "\r\n ,[APY_MSG] " : "") + @"
 ) 
 VALUES ( 
 @CODE, 
 @DESC, 
 @CATEGORY, 
 @ISACTIVE, 
 @PAYGROUP, 
 @GROUPCODE, 
 @CODE_COMPLETE1, 
 @CODE_COMPLETE2 " + (obj.Category.Code == "BIC" ? "\r\n , @APYMSG" : "") + @"
 ) ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + tablename,obj.CODE},
				{dbconn.ParamSyntax + "DESC",obj.DESC},
				{dbconn.ParamSyntax + "CATEGORY",obj.Category.Code},
				{dbconn.ParamSyntax + "ISACTIVE",obj.IsActive},
				{dbconn.ParamSyntax + "PAYGROUP",obj.PAYGROUP},
				{dbconn.ParamSyntax + "GROUPCODE", obj.GroupCode},
				{dbconn.ParamSyntax + "CODE_COMPLETE1", obj.CodeComplete1},
				{dbconn.ParamSyntax + "CODE_COMPLETE2", obj.CodeComplete2},
                {dbconn.ParamSyntax + "APYMSG",obj.ApyMsg}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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

        public void Insert(Code obj, DbConnect dbconn)
        {
            // Like InsertTORMENEX but without PAYGROUP and with the MALAYSIA columns. The column
            // and value lists grow in step: BIC adds APY_MSG and @APYMSG, and MALAYSIA adds
            // SOCSO_CODE and METHOD with @SOCSO and @METHOD. Example: category BIC in MALAYSIA
            // gives ten columns and ten values. The two MALAYSIA value fragments depend on each
            // other, since the first ends with the comma that precedes the second.
            string cmd = @"
 INSERT INTO 
 CODE( 
 [CODE], 
 [DESC], 
 [CATEGORY], 
 [ISACTIVE], 
 [GROUPCODE], 
 [CODE_COMPLETE1], 
 [CODE_COMPLETE2] " + (obj.Category.Code == "BIC" ? "\r\n ,[APY_MSG] " : "") + (obj.COUNTRY == "MALAYSIA" ? ", [SOCSO_CODE], [METHOD]" : "") + @"
 ) 
 VALUES ( 
 @CODE, 
 @DESC, 
 @CATEGORY, 
 @ISACTIVE, 
 @GROUPCODE, 
 @CODE_COMPLETE1, 
 @CODE_COMPLETE2 " + (obj.Category.Code == "BIC" ? "\r\n, @APYMSG " : "") + (obj.COUNTRY == "MALAYSIA" ? "\r\n, @SOCSO, " : "") + (obj.COUNTRY == "MALAYSIA" ? "\r\n @METHOD " : "") + @"
 ) ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + tablename,obj.CODE},
				{dbconn.ParamSyntax + "DESC",obj.DESC},
				{dbconn.ParamSyntax + "CATEGORY",obj.Category.Code},
				{dbconn.ParamSyntax + "ISACTIVE",obj.IsActive},
				{dbconn.ParamSyntax + "GROUPCODE", obj.GroupCode},
				{dbconn.ParamSyntax + "CODE_COMPLETE1", obj.CodeComplete1},
				{dbconn.ParamSyntax + "CODE_COMPLETE2", obj.CodeComplete2},
                {dbconn.ParamSyntax + "SOCSO", obj.SOCSO_CODE},
                {dbconn.ParamSyntax + "METHOD", obj.METHOD} ,
                {dbconn.ParamSyntax + "APYMSG",obj.ApyMsg}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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

        public void Update(Code obj, DbConnect dbconn)
        {
            // Rewrites code, description and active flag of the row with obj.ID. It also sets
            // APY_MSG for BIC and SOCSO_CODE and METHOD for MALAYSIA, and every other column keeps
            // its value. Because CODE is in the SET list, this renames a code in place when
            // obj.CODE differs from the stored one.
            string cmd = @"
 UPDATE 
 CODE
 SET 
 [CODE] = @CODE, 
 [DESC] = @DESC, 
 ISACTIVE = @ISACTIVE " + (obj.Category.Code == "BIC" ? "\r\n ,APY_MSG = @APYMSG " : "") +
 (obj.COUNTRY == "MALAYSIA" ? "\r\n ,SOCSO_CODE = @SOCSO_CODE " : "") +
 (obj.COUNTRY == "MALAYSIA" ? "\r\n , METHOD = @METHOD " : "") +
 @"
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
                {dbconn.ParamSyntax + "Id",obj.ID},
				{dbconn.ParamSyntax + tablename,obj.CODE},
				{dbconn.ParamSyntax + "DESC",obj.DESC},
				{dbconn.ParamSyntax + "ISACTIVE",obj.IsActive},
                {dbconn.ParamSyntax + "SOCSO_CODE", obj.SOCSO_CODE},
                {dbconn.ParamSyntax + "METHOD", obj.METHOD},
                {dbconn.ParamSyntax + "APYMSG",obj.ApyMsg}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Writes the X-month flag, pay group and active flag of the row with obj.ID. ISACTIVE is
        /// always set, so the caller must supply the current flag or the row's active state changes
        /// as a side effect.
        /// </summary>
        public void UpdateWithXmonthAndPayGroup(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 [IS_XMONTH] = @IS_XMONTH, 
 PAYGROUP = @PAYGROUP, 
 ISACTIVE = @ISACTIVE 
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
                {dbconn.ParamSyntax + "Id",obj.ID},
				{dbconn.ParamSyntax + "IS_XMONTH",obj.IS_XMONTH},
				{dbconn.ParamSyntax + "PAYGROUP",obj.PAYGROUP},
				{dbconn.ParamSyntax + "ISACTIVE",obj.IsActive}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Writes the salary bounds, MAPCODE and active flag of the row with obj.ID. As in the
        /// other ID-keyed updates, ISACTIVE is overwritten with obj.IsActive every time.
        /// </summary>
        public void UpdateWithSalary(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 [MAXSAL] = @MAXSAL, 
 [MINSAL] = @MINSAL, 
 [MAPCODE] = @MAPCODE,
 ISACTIVE = @ISACTIVE 
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
                {dbconn.ParamSyntax + "Id",obj.ID},
				{dbconn.ParamSyntax + "MAXSAL",obj.MAXSAL},
				{dbconn.ParamSyntax + "MINSAL",obj.MINSAL},
                {dbconn.ParamSyntax + "MAPCODE",obj.MAPCODE},
				{dbconn.ParamSyntax + "ISACTIVE",obj.IsActive}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Writes COMPANY_CODE and the active flag of the row with obj.ID.
        /// </summary>
        public void UpdateWithCompanyCode(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 [COMPANY_CODE] = @COMPANY_CODE, 
 ISACTIVE = @ISACTIVE 
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
                {dbconn.ParamSyntax + "Id",obj.ID},
				{dbconn.ParamSyntax + "COMPANY_CODE",obj.COMPANY_CODE},
				{dbconn.ParamSyntax + "ISACTIVE",obj.IsActive}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Writes MAPCODE, MAPFIELD and the active flag of the row with obj.ID. The dictionary
        /// order differs from the SET order, which does not matter because values are bound by
        /// name.
        /// </summary>
        public void UpdateWithLORREVEXTier(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 MAPCODE = @MAPCODE, 
 MAPFIELD = @MAPFIELD, 
 ISACTIVE = @ISACTIVE 
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + "MAPCODE",obj.MAPCODE},
				{dbconn.ParamSyntax + "MAPFIELD",obj.MAPFIELD},
                {dbconn.ParamSyntax + "Id",obj.ID},
				{dbconn.ParamSyntax + "ISACTIVE",obj.IsActive}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Changes only the active flag of the row with obj.ID and leaves every other column as it
        /// is.
        /// </summary>
        public void UpdateIsActive(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 ISACTIVE = @ISACTIVE 
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
                {dbconn.ParamSyntax + "Id",obj.ID},
				{dbconn.ParamSyntax + "ISACTIVE",obj.IsActive}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Changes only MAPCODE of the row with obj.ID. Unlike UpdateWithSalary, the active flag is
        /// untouched.
        /// </summary>
        public void UpdateMapCode(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 MAPCODE = @MAPCODE 
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
                {dbconn.ParamSyntax + "Id",obj.ID},
				{dbconn.ParamSyntax + "MAPCODE",obj.MAPCODE}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Stores obj.MVC in the PERCENTS column of the row with obj.ID. That column is the one
        /// LoadALLByCategory adds for CHEERS.
        /// </summary>
        public void UpdateMVC(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 PERCENTS = @MVC 
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + "Id",obj.ID},
                {dbconn.ParamSyntax + "MVC",obj.MVC}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Stores obj.TimeKeeper in the TIMEKEEPER column, which LoadALLByCategory reads for
        /// TORVINEX.
        /// </summary>
        public void UpdateTimeKeeper(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 TIMEKEEPER = @TIMEKEEPER 
 WHERE Id = @id ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + "Id",obj.ID},
                {dbconn.ParamSyntax + "TIMEKEEPER",obj.TimeKeeper}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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

        public void UpdateGroupCode(Code obj, DbConnect dbconn)
        {
            // Unlike the ID-keyed updates, this targets every row with the given code and
            // category. If the pair is stored more than once, all copies receive the same group
            // code and completion values.
            string cmd = @"
 UPDATE 
 CODE
 SET 
 GROUPCODE = @GROUPCODE, 
 CODE_COMPLETE1 = @CODE_COMPLETE1,
 CODE_COMPLETE2 = @CODE_COMPLETE2 
 WHERE CODE = @CODE AND CATEGORY=@CATEGORY ";

            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + tablename,obj.CODE},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category.Code},
				{dbconn.ParamSyntax + "GROUPCODE",obj.GroupCode},
                {dbconn.ParamSyntax + "CODE_COMPLETE1",obj.CodeComplete1},
                {dbconn.ParamSyntax + "CODE_COMPLETE2",obj.CodeComplete2}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Same as UpdateGroupCode and additionally sets the active flag on all matching rows.
        /// </summary>
        public void UpdateGroupCodeIsActive(Code obj, DbConnect dbconn)
        {
            string cmd = @"
 UPDATE 
 CODE
 SET 
 GROUPCODE = @GROUPCODE, 
 CODE_COMPLETE1 = @CODE_COMPLETE1,
 CODE_COMPLETE2 = @CODE_COMPLETE2, 
 ISACTIVE = @ISACTIVE
 WHERE CODE = @CODE AND CATEGORY=@CATEGORY ";

            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + tablename,obj.CODE},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category.Code},
				{dbconn.ParamSyntax + "GROUPCODE",obj.GroupCode},
                {dbconn.ParamSyntax + "CODE_COMPLETE1",obj.CodeComplete1},
                {dbconn.ParamSyntax + "CODE_COMPLETE2",obj.CodeComplete2},
                {dbconn.ParamSyntax + "ISACTIVE",obj.IsActive}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Deletes the single row with obj.ID. Other rows sharing its code and category are kept.
        /// </summary>
        public void Delete(Code obj, DbConnect dbconn)
        {
            string cmd = @"DELETE FROM CODE
WHERE
[ID] = @ID";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "ID",obj.ID}
            };
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Deletes every row with this code and category, however many there are.
        /// </summary>
        public void DeleteByCodeAndCategory(Code obj, DbConnect dbconn)
        {
            string cmd = @"DELETE FROM CODE
WHERE CODE=@CODE AND 
[CATEGORY] = @CATEGORY";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + tablename,obj.CODE},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category.Code}
            };
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Returns every row with code and category upper-cased and right-trimmed, plus description
        /// and active flag. Callers can compare them without regard to stored case or trailing
        /// padding; for example, 'lea  ' is returned as 'LEA'.
        /// </summary>
        public DataTable LoadAllCode(DbConnect dbconn)
        {
            string cmd = @"SELECT
 RTRIM(UPPER(CODE))CODE, RTRIM([DESC])[DESC], RTRIM(UPPER(CATEGORY))CATEGORY,ISACTIVE 
 FROM CODE";
            DataTable dbtable = new DataTable();

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dbtable;
        }

        public DataTable GetCodeAndDescDB(CodeItem code, List<CategoryItem> item, DbConnect dbconn)
        {
            string condition = "";
            DataTable dbtable = new DataTable();

            // DESC_CODE joins the trimmed description and code. For example, 'Annual Leave' with
            // code AL becomes 'Annual Leave [AL]'. Sorting on that label orders by description
            // first and by code only among equal descriptions.
            string cmd = @"select
rtrim([CODE]) CODE,
RTRIM(LTRIM([DESC]))+' ['+RTRIM(CODE)+']' DESC_CODE,RTRIM(CATEGORY)CATEGORY
from CODE
where
{Condition}
and
[IsActive]=@IsActive ORDER BY [DESC_CODE]";

            try
            {
                param = new Dictionary<string, object>()
			{
				
                {dbconn.ParamSyntax + "IsActive",code.IsActive}
			};

                for (int i = 0; i < item.Count; i++)
                {
                    // Only the first item opens the bracket, so a single item gives
                    // (CATEGORY=@CATEGORY0 ).
                    if (i == 0)
                    {
                        condition = "(";
                    }
                    condition += "CATEGORY=@CATEGORY" + i;
                    // Items before the last are joined with OR, and the last closes the bracket.
                    // The bracket keeps the whole OR chain under the following AND [IsActive]
                    // test. Without it, AND would apply only to the last category.
                    if (!(item.Count == i + 1))
                    {
                        condition += " OR ";

                    }
                    else
                    {
                        condition += " ) ";
                    }
                    // Each value is stored under the same numbered name used in the text, so item
                    // i binds to @CATEGORYi.
                    param.Add(dbconn.ParamSyntax + "CATEGORY" + i, item[i].Category);
                }

                // {Condition} is substituted before the '@' replacement, so the numbered
                // placeholders are converted along with the rest of the text.
                cmd = cmd.Replace("{Condition}", condition);
                cmd = cmd.Replace("@", dbconn.ParamSyntax);

                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        /// <summary>
        /// Same query as LoadCodeandDescriptionbyCategoryandIsActiveByCompanyCode but fed from a
        /// CodeItem. Its Category and CompanyCode values are bound directly.
        /// </summary>
        public DataTable GetCodeAndDescWithCompanyDB(CodeItem code, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            string cmd = @"select
rtrim([CODE]) CODE,
RTRIM(LTRIM([DESC]))[DESC]
from CODE
where
[CATEGORY] =@Category
and
[IsActive]=@IsActive AND COMPANY_CODE=@COMPANY_CODE";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", code.Category);
            param.Add(dbconn.ParamSyntax + "IsActive", code.IsActive);
            param.Add(dbconn.ParamSyntax + "COMPANY_CODE", code.CompanyCode);


            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        public DataTable GetByCategory(DbConnect dbconn, Dictionary<string, object> param)
        {
            string cmd = "SELECT ISNULL(RTRIM([CODE]), '') AS CODE, ISNULL(RTRIM([DESC]), '') AS [DESC] FROM [CODE] WHERE CATEGORY = @Category AND [CODE] NOT IN ('NONE');";
            
            DataTable dbtable = new DataTable();

            dbconn.FillTable(cmd, false, ref dbtable, param);

            return dbtable;
        }

        /// <summary>
        /// Returns active code and description pairs for the category passed in code, sorted by
        /// code. It uses a local dictionary rather than the shared field and checks ErrMsg directly
        /// without a try block.
        /// </summary>
        public DataTable LoadDDL(AccessToken accesstoken, DbConnect dbconn, string code)
        {
            string cmd = "SELECT RTRIM(CODE)CODE, RTRIM([DESC])[DESC] FROM CODE WHERE CATEGORY=@CATEGORY AND ISACTIVE='1'  ORDER BY CODE";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            Dictionary<string, object> ddlParam = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "CATEGORY", code}
            };

            DataTable dt = new DataTable();
            dbconn.FillTable(cmd, false, ref dt, ddlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                throw new Exception(dbconn.ErrMsg.Trim());
            return dt;
        }

        public DataTable LoadByOccu(AccessToken accesstoken, DbConnect dbconn, OccuMap newObj)
        {
            // Lists active codes of category Code2 together with their mapping state for map type
            // mapType and MAP_CODE1 Code. CHECKBOX is '1' when an OCCU_MAP row maps the code, else
            // '0'. MAP_CODE3 and ID come from that same row and are NULL without one. Each
            // correlated subquery must yield at most one row, so OCCU_MAP may hold only one row
            // per map type, MAP_CODE1 and MAP_CODE2, or SQL Server rejects the query.
            string cmd = @"SELECT CODE ,CATEGORY,[DESC],
 CASE WHEN
 (SELECT MAP_CODE2 FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=CODE)=CODE " + "\r\n THEN '1'\r\n ELSE '0' END AS CHECKBOX,\r\n (SELECT MAP_CODE3 FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=CODE)MAP_CODE3, \r\n (SELECT ID FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=CODE)ID \r\n FROM CODE WHERE CATEGORY=@CATEGORY AND ISACTIVE='1' \r\n " + (newObj.Code2 == "WGP" || newObj.Code2 == "LSC" ? "" : " AND CODE NOT IN (SELECT MAP_CODE2 from OCCU_MAP WHERE MAP_CODE1 <> @MAP_CODE1 AND CATEGORY = CODE.CATEGORY) ") +
            @" ORDER BY CODE";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "MAP_TYPE", newObj.mapType},
                {dbconn.ParamSyntax + "MAP_CODE1", newObj.Code},
                {dbconn.ParamSyntax + "CATEGORY", newObj.Code2}
            };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(cmd, false, ref dt, param);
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

        public DataTable LoadByOccuForMonthly(AccessToken accesstoken, DbConnect dbconn, OccuMap newObj)
        {
            // Same columns and one-row-per-mapping rule as LoadByOccu, but without the exclusion
            // clause. Codes already mapped under another MAP_CODE1 are still listed.
            string cmd = @"SELECT CODE ,CATEGORY,[DESC],
 CASE WHEN
 (SELECT MAP_CODE2 FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=CODE)=CODE " + "\r\n THEN '1'\r\n ELSE '0' END AS CHECKBOX,\r\n (SELECT MAP_CODE3 FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=CODE)MAP_CODE3, \r\n (SELECT ID FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=CODE)ID \r\n FROM CODE WHERE CATEGORY=@CATEGORY AND ISACTIVE='1'  ORDER BY CODE";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "MAP_TYPE", newObj.mapType},
                {dbconn.ParamSyntax + "MAP_CODE1", newObj.Code},
                {dbconn.ParamSyntax + "CATEGORY", newObj.Code2}
            };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(cmd, false, ref dt, param);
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

        public DataTable LoadPayGroupMapping(AccessToken accesstoken, DbConnect dbconn, OccuMap newObj)
        {
            // Same mapping-state columns, but the candidates are PAYGROUP values from
            // PAYGROUPMASTER for one fixed YEAR. Each trimmed pay group serves as both CODE and
            // DESC. No category parameter is bound here.
            string cmd = @"SELECT RTRIM(PAYGROUP) CODE ,RTRIM(PAYGROUP) [DESC], 
 CASE WHEN 
 (SELECT MAP_CODE2 FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=PayGroup)=PayGroup  " + "\r\n THEN '1' \r\n ELSE '0' END AS CHECKBOX, \r\n (SELECT MAP_CODE3 FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=PayGroup)MAP_CODE3,  \r\n (SELECT ID FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE AND MAP_CODE1=@MAP_CODE1 AND MAP_CODE2=PayGroup)ID  \r\n FROM PAYGROUPMASTER WHERE [YEAR]='2017'  \r\n  ORDER BY CODE";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "MAP_TYPE", newObj.mapType},
                {dbconn.ParamSyntax + "MAP_CODE1", newObj.Code}
            };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(cmd, false, ref dt, param);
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

        public void SaveMapping(OccuMap obj, DbConnect dbconn)
        {
            // Adds one OCCU_MAP row, with obj.Code going to MAP_CODE1 and Code2 to Code4 going to
            // MAP_CODE2 to MAP_CODE4 in order. No existing row is checked first, while the mapping
            // queries above expect at most one row per map type, MAP_CODE1 and MAP_CODE2.
            string cmd = @"INSERT INTO OCCU_MAP
(
[MAP_CODE1],
[MAP_CODE2],
[MAP_CODE3],
[MAP_CODE4],
[MAP_TYPE]
)
Values
(
@Code,
@Code2,
@Code3,
@Code4,
@Type
) ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "Code",obj.Code},
                {dbconn.ParamSyntax + "Code2",obj.Code2},
                {dbconn.ParamSyntax + "Code3",obj.Code3},
                {dbconn.ParamSyntax + "Code4",obj.Code4},
                {dbconn.ParamSyntax + "Type",obj.mapType}

			};

            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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
        /// Deletes mappings using a local dictionary. With an empty list, every OCCU_MAP row of
        /// obj.mapType is removed. Otherwise only rows whose MAP_CODE1 is obj.Code and whose map
        /// type is that of the first list item are removed. Example: an empty list with mapType T
        /// clears all T rows; a two-item list of type T with obj.Code E1 removes only E1's T rows.
        /// </summary>
        public void Delete(List<OccuMap> listObj, DbConnect dbconn, OccuMap obj)
        {
            string sqlCmd = "";
            Dictionary<string, object> deleteParam = new Dictionary<string, object>();
            if (listObj.Count == 0)
            {
                sqlCmd = "DELETE FROM OCCU_MAP WHERE MAP_TYPE=@MAP_TYPE";
                deleteParam.Add(dbconn.ParamSyntax + "MAP_TYPE", obj.mapType);
            }
            else
            {
                sqlCmd = "DELETE FROM OCCU_MAP WHERE MAP_CODE1 = @MAP_CODE1 AND MAP_TYPE=@MAP_TYPE";
                deleteParam.Add(dbconn.ParamSyntax + "MAP_CODE1", obj.Code);
                // Trimmed so padding on the first item's map type does not stop rows from
                // matching.
                deleteParam.Add(dbconn.ParamSyntax + "MAP_TYPE", listObj[0].mapType.ToString().Trim());
            }
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, deleteParam);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable LoadJobGradeMapCode(Code code, DbConnect dbconn)
        {
            // Returns active codes of the category that are MAP_CODE3 of a mapping with MAP_CODE2
            // MapFor, MAP_CODE1 ETT and type MapType. The '--' notes are SQL line comments. They
            // end correctly only because the verbatim string keeps each clause on its own line;
            // joining the lines would comment out the rest of the query.
            string cmd = @" 	SELECT 
 RTRIM([CODE]) CODE, 
 RTRIM(LTRIM([DESC]))[DESC]  
 FROM code c, OCCU_MAP om  
 WHERE [CATEGORY] =@Category AND [ISACTIVE]= @IsActive --Binding dropdown category 
 AND om.MAP_CODE2=@EMPTYPE -- Occupation Code 
 AND om.MAP_TYPE = @MAPTYPE -- Mapping Type 
 AND om.MAP_CODE1 = @ETT -- Employment Type 
 AND c.CODE = om.MAP_CODE3  ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Category", code.Category.Code);
            param.Add(dbconn.ParamSyntax + "IsActive", code.IsActive);
            param.Add(dbconn.ParamSyntax + "EMPTYPE", code.MapFor);
            param.Add(dbconn.ParamSyntax + "MAPTYPE", code.MapType);
            param.Add(dbconn.ParamSyntax + "ETT", code.ETT);

            DataTable dbtable = new DataTable();
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            return dbtable;

        }

        public DataTable LoadCodeEmptTypeAndCodeAndJobGradeDataTable(WageHeader obj, DbConnect dbconn)
        {
            // For MAP_CODE1 OccuMap.Code and the map type, returns each mapped MAP_CODE2 that is
            // an active code of category CodeType, with its description and MAP_CODE3 as JOBGRADE,
            // ordered by grade. When OccuMap.Code3 is not the empty string, only grades at or
            // above it are kept. The MAP_CODE3 parameter is added either way. With no catch block,
            // errors pass straight to the caller, and param is still cleared.
            string cmd = @" 	 SELECT MAP_CODE2 AS CODE,[DESC], MAP_CODE3 AS JOBGRADE 
 FROM OCCU_MAP,CODE WHERE MAP_CODE1 = @MAP_CODE AND MAP_TYPE = @MAP_TYPE 
 AND CODE.CODE = MAP_CODE2 AND CODE.CATEGORY = @CATEGORY  AND ISACTIVE ='1' 
" + (obj.OccuMap.Code3 != string.Empty? " AND MAP_CODE3 >= @MAP_CODE3":"") + @"
 ORDER BY MAP_CODE3 ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "MAP_CODE", obj.OccuMap.Code);
            param.Add(dbconn.ParamSyntax + "CATEGORY", obj.CodeType);
            param.Add(dbconn.ParamSyntax + "MAP_TYPE", obj.OccuMap.mapType);
            param.Add(dbconn.ParamSyntax + "MAP_CODE3", obj.OccuMap.Code3);

            DataTable dbtable = new DataTable();
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            finally
            {
                param = null;
            }
            return dbtable;

        }

        public DataTable LoadOccupationForPromotion(WageHeader obj, DbConnect dbconn)
        {
            // The inner query collects grade codes of category CodeType that are active, have
            // MAXSAL above zero and have a MAXSAL higher than the current grade OccuMap.Code3. The
            // outer query keeps OCU codes mapped as MAP_CODE2 to one of those grades under
            // MAP_CODE1 OccuMap.Code and the map type. GROUP BY leaves one row per occupation even
            // when several grades qualify.
            string cmd = @" SELECT CODE,RTRIM([DESC])[DESC] 
 FROM CODE,OCCU_MAP 
 WHERE 
 MAP_CODE3 IN (SELECT CODE FROM CODE WHERE MAXSAL >  
 					( SELECT MAXSAL  FROM  CODE WHERE  CATEGORY = @CATEGORY AND ISACTIVE = '1' AND CODE =@MAP_CODE3)   
 			   AND CATEGORY =@CATEGORY AND ISACTIVE ='1' AND MAXSAL>0 ) 
 AND MAP_CODE1 = @MAP_CODE AND MAP_TYPE = @MAP_TYPE 
 AND  CODE.CODE = OCCU_MAP.MAP_CODE2  
 AND  CATEGORY = 'OCU' 
 GROUP BY CODE,[DESC] ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "MAP_CODE", obj.OccuMap.Code);
            param.Add(dbconn.ParamSyntax + "CATEGORY", obj.CodeType);
            param.Add(dbconn.ParamSyntax + "MAP_TYPE", obj.OccuMap.mapType);
            param.Add(dbconn.ParamSyntax + "MAP_CODE3", obj.OccuMap.Code3);

            DataTable dbtable = new DataTable();
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            finally
            {
                param = null;
            }
            return dbtable;

        }

        public DataTable LoadOccupationForPromotionEqualAndHiger(WageHeader obj, DbConnect dbconn)
        {
            // Same as LoadOccupationForPromotion with >=, so grades with the same ceiling,
            // including the current one, qualify too. Unlike its siblings, this variant has no
            // CATEGORY = 'OCU' test on the outer rows.
            string cmd = @" SELECT CODE,RTRIM([DESC])[DESC] 
 FROM CODE,OCCU_MAP 
 WHERE 
 MAP_CODE3 IN (SELECT CODE FROM CODE WHERE MAXSAL >=  
 					( SELECT MAXSAL  FROM  CODE WHERE  CATEGORY = @CATEGORY AND ISACTIVE = '1' AND CODE =@MAP_CODE3)   
 			   AND CATEGORY =@CATEGORY AND ISACTIVE ='1' AND MAXSAL>0 ) 
 AND MAP_CODE1 = @MAP_CODE AND MAP_TYPE = @MAP_TYPE 
 AND  CODE.CODE = OCCU_MAP.MAP_CODE2  
 GROUP BY CODE,[DESC] ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "MAP_CODE", obj.OccuMap.Code);
            param.Add(dbconn.ParamSyntax + "CATEGORY", obj.CodeType);
            param.Add(dbconn.ParamSyntax + "MAP_TYPE", obj.OccuMap.mapType);
            param.Add(dbconn.ParamSyntax + "MAP_CODE3", obj.OccuMap.Code3);

            DataTable dbtable = new DataTable();
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            finally
            {
                param = null;
            }
            return dbtable;

        }

        public DataTable LoadOccupationForDemotion(WageHeader obj, DbConnect dbconn)
        {
            // Demotion variant: only grades whose MAXSAL is below the current grade's qualify.
            // Grades with MAXSAL 0 or less are still excluded by the MAXSAL>0 test.
            string cmd = @" SELECT CODE,RTRIM([DESC])[DESC] 
 FROM CODE,OCCU_MAP 
 WHERE 
 MAP_CODE3 IN (SELECT CODE FROM CODE WHERE MAXSAL <  
 					( SELECT MAXSAL  FROM  CODE WHERE  CATEGORY = @CATEGORY AND ISACTIVE = '1' AND CODE =@MAP_CODE3)   
 			   AND CATEGORY =@CATEGORY AND ISACTIVE ='1' AND MAXSAL>0 ) 
 AND MAP_CODE1 = @MAP_CODE AND MAP_TYPE = @MAP_TYPE 
 AND  CODE.CODE = OCCU_MAP.MAP_CODE2  
 AND  CATEGORY = 'OCU' 
 GROUP BY CODE,[DESC] ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "MAP_CODE", obj.OccuMap.Code);
            param.Add(dbconn.ParamSyntax + "CATEGORY", obj.CodeType);
            param.Add(dbconn.ParamSyntax + "MAP_TYPE", obj.OccuMap.mapType);
            param.Add(dbconn.ParamSyntax + "MAP_CODE3", obj.OccuMap.Code3);

            DataTable dbtable = new DataTable();
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            finally
            {
                param = null;
            }
            return dbtable;

        }

        public DataTable LoadOccupationForRedesignation(WageHeader obj, DbConnect dbconn)
        {
            // Redesignation variant: grades whose MAXSAL equals the current grade's qualify,
            // including the current grade itself.
            string cmd = @" SELECT CODE,RTRIM([DESC])[DESC] 
 FROM CODE,OCCU_MAP 
 WHERE 
 MAP_CODE3 IN (SELECT CODE FROM CODE WHERE MAXSAL =  
 					( SELECT MAXSAL  FROM  CODE WHERE  CATEGORY = @CATEGORY AND ISACTIVE = '1' AND CODE =@MAP_CODE3)   
 			   AND CATEGORY =@CATEGORY AND ISACTIVE ='1' AND MAXSAL>0 ) 
 AND MAP_CODE1 = @MAP_CODE AND MAP_TYPE = @MAP_TYPE 
 AND  CODE.CODE = OCCU_MAP.MAP_CODE2  
 AND  CATEGORY = 'OCU' 
 GROUP BY CODE,[DESC] ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "MAP_CODE", obj.OccuMap.Code);
            param.Add(dbconn.ParamSyntax + "CATEGORY", obj.CodeType);
            param.Add(dbconn.ParamSyntax + "MAP_TYPE", obj.OccuMap.mapType);
            param.Add(dbconn.ParamSyntax + "MAP_CODE3", obj.OccuMap.Code3);

            DataTable dbtable = new DataTable();
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            finally
            {
                param = null;
            }
            return dbtable;

        }

        public DataTable CheckSalaryRange(DbConnect dbconn)
        {
            // Returns code and both salary bounds for every SAL code. The text has no placeholder,
            // so the replacement leaves it unchanged.
            string cmd = @"SELECT CODE, MAXSAL,MINSAL FROM CODE WHERE CATEGORY='SAL'";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public void UpdateAllowance(string CODE, string AllowCode, DbConnect dbconn)
        {
            // Sets ALLOW_CODE on every row with the given code in the fixed category LEA. The
            // @CODE value is again bound through the ParamSyntax + tablename key.
            string cmd = @"
 UPDATE 
 CODE
 SET 
 [ALLOW_CODE] = @ALLOW_CODE 
 WHERE CODE = @CODE AND CATEGORY='LEA' ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + tablename,CODE},
                {dbconn.ParamSyntax + "ALLOW_CODE",AllowCode}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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

        public IDataReader LoadALLLeave(Code obj, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            // Lists LEA codes with trimmed description and allowance code. GROUP BY collapses rows
            // with identical raw code, description and allowance values, and results are sorted by
            // description. The obj argument does not take part in the query.
            string cmd = @" SELECT RTRIM(CODE)CODE,RTRIM([DESC])[DESC],RTRIM(ALLOW_CODE)ALLOW_CODE 
 FROM CODE
 WHERE CATEGORY = 'LEA' GROUP BY CODE,[DESC],ALLOW_CODE ORDER BY [DESC]";

            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable);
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

            return dbtable.CreateDataReader();
        }

        public DataTable LoadAllCostCtr(DbConnect dbConn)
        {
            // Returns each distinct right-trimmed CST code once, under the column name
            // COST_CENTRE, without descriptions.
            string cmd = @"select distinct rtrim(CODE) as COST_CENTRE from CODE where category = 'CST'";
            DataTable dt = new DataTable();
            try
            {
                dbConn.FillTable(cmd, false, ref dt);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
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

        public DataTable GetAllCostCentreAndDesc(DbConnect dbconn)
        {
            // Returns one row per CST code, taking the description from the row with the smallest
            // ID for that code. Example: code C1 stored as ID 5 'Admin' and ID 9 'Office' yields
            // C1 'Admin'.
            string cmd = @"SELECT C.CODE COST_CENTRE, C.[DESC] DESCRIPTION FROM CODE C INNER JOIN (SELECT CODE, MIN(ID)AS ID FROM CODE WHERE CATEGORY = 'CST' GROUP BY CODE) P  ON C.CODE = P.CODE AND C.ID = P.ID WHERE CATEGORY = 'CST' ORDER BY C.CODE";
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(cmd, false, ref dt);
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
        /// Delegates to the general overload with a single condition keyed by the property name
        /// Category, which that overload translates into a column.
        /// </summary>
        public DataTable Load(CodeMapping codeMapping, DbConnect dbConn)
        {
            Dictionary<string, object> conditions = new Dictionary<string, object>();
            conditions.Add("Category", codeMapping.Category);
            return Load(codeMapping, conditions, dbConn);
        }

        public DataTable Load(CodeMapping codeMapping, Dictionary<string, object> conditions, DbConnect dbConn)
        {
            // Builds a SELECT on the table mapped to CodeMapping. Columns come from GetColumns for
            // this instance and its CustomizeCompany. Each condition key becomes a column through
            // GetColumn and is paired with its value in a QI for the WHERE clause. Values travel
            // in the builder's sqlParameters, not in the param field.
            CustomSqlBuilder<CodeMapping> sqlBuilder = new CustomSqlBuilder<CodeMapping>();
            sqlBuilder.TableName = ObjectModelCollectionHelper.GetTableName(typeof(CodeMapping));
            List<string> columns = ObjectModelCollectionHelper.GetColumns(codeMapping, codeMapping.CustomizeCompany, true, true);

            // Select and Where are applied only when GetColumns returns columns, so conditions
            // have no effect when it returns none.
            if (columns != null && columns.Count() > 0)
            {
                sqlBuilder.Select(columns.ToArray());

                if (conditions != null && conditions.Count > 0)
                {
                    List<QI> qis = new List<QI>();
                    foreach (KeyValuePair<string, object> keyValue in conditions)
                        qis.Add(new QI(ObjectModelCollectionHelper.GetColumn(typeof(CodeMapping), keyValue.Key), keyValue.Value));

                    if (qis.Count > 0)
                        sqlBuilder.Where(qis.ToArray());
                }
            }

            string cmd = sqlBuilder.Sql;
            cmd = cmd.Replace("@", dbConn.ParamSyntax);

            DataTable dt = new DataTable();
            try
            {
                dbConn.FillTable(cmd, false, ref dt, sqlBuilder.sqlParameters);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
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

        public bool Update(CodeMapping codeMapping, DbConnect dbConn)
        {
            // Updates the mapped columns of rows whose Category and Code equal codeMapping's. It
            // returns false without touching the database when GetColumns yields nothing;
            // otherwise it returns ExecuteNonQuery's result once ErrMsg is empty.
            bool result = false;
            CustomSqlBuilder<CodeMapping> sqlBuilder = new CustomSqlBuilder<CodeMapping>();
            sqlBuilder.TableName = ObjectModelCollectionHelper.GetTableName(typeof(CodeMapping));
            List<string> columns = ObjectModelCollectionHelper.GetColumns(codeMapping, codeMapping.CustomizeCompany, false, false);

            if (columns != null && columns.Count() > 0)
                sqlBuilder.Update(columns, codeMapping).Where(new QI(ObjectModelCollectionHelper.GetColumn(typeof(CodeMapping), "Category"), codeMapping.Category),
                                                               new QI(ObjectModelCollectionHelper.GetColumn(typeof(CodeMapping), "Code"), codeMapping.Code));
            else
                return false;

            string cmd = sqlBuilder.Sql;
            cmd = cmd.Replace("@", dbConn.ParamSyntax);
            try
            {
                result = dbConn.ExecuteNonQuery(cmd, dbConn.dbTrans, sqlBuilder.sqlParameters);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());

                return result;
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

        public bool Insert(CodeMapping codeMapping, DbConnect dbConn)
        {
            // Inserts codeMapping through the builder and returns false without a database call
            // when GetColumns yields nothing. Otherwise it returns ExecuteNonQuery's result.
            bool result = false;
            CustomSqlBuilder<CodeMapping> sqlBuilder = new CustomSqlBuilder<CodeMapping>();
            sqlBuilder.TableName = ObjectModelCollectionHelper.GetTableName(typeof(CodeMapping));
            List<string> columns = ObjectModelCollectionHelper.GetColumns(codeMapping, codeMapping.CustomizeCompany, true, false);

            if (columns != null && columns.Count() > 0)
                sqlBuilder.Insert(columns, codeMapping);
            else
                return false;

            string cmd = sqlBuilder.Sql;
            cmd = cmd.Replace("@", dbConn.ParamSyntax);
            try
            {
                result = dbConn.ExecuteNonQuery(cmd, dbConn.dbTrans, sqlBuilder.sqlParameters);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
                return result;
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

        public bool Delete(CodeMapping codeMapping, DbConnect dbConn)
        {
            bool result = false;
            CustomSqlBuilder<CodeMapping> sqlBuilder = new CustomSqlBuilder<CodeMapping>();
            sqlBuilder.TableName = ObjectModelCollectionHelper.GetTableName(typeof(CodeMapping));
            // The column list acts only as a gate, since the DELETE itself names no columns. Rows
            // are chosen by Category and Code alone.
            List<string> columns = ObjectModelCollectionHelper.GetColumns(codeMapping, codeMapping.CustomizeCompany, false, false);

            if (columns != null && columns.Count() > 0)
                sqlBuilder.Delete(new QI(ObjectModelCollectionHelper.GetColumn(typeof(CodeMapping), "Category"), codeMapping.Category),
                                                               new QI(ObjectModelCollectionHelper.GetColumn(typeof(CodeMapping), "Code"), codeMapping.Code));
            else
                return false;

            string cmd = sqlBuilder.Sql;
            cmd = cmd.Replace("@", dbConn.ParamSyntax);
            try
            {
                result = dbConn.ExecuteNonQuery(cmd, dbConn.dbTrans, sqlBuilder.sqlParameters);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
                return result;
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

        public DataTable LoadDepartmentMapping(Search obj, DbConnect dbconn)
        {
            // Lists active DEP codes except G&A with their DEP_MAP mapping: MAP_CODE2, 3 and 4
            // become COSTCENTER, DIVISION and SECTION, and ID is 0 when the department has no
            // mapping. Each subquery needs at most one DEP_MAP row per department. obj.SearchParam
            // is inserted between the active test and the G&A test, so it must be empty or begin
            // with a connector such as AND.
            string cmd = @"SELECT CODE,[DESC], 
 (SELECT MAP_CODE2 FROM OCCU_MAP WHERE MAP_TYPE = 'DEP_MAP' AND MAP_CODE1 = CODE)COSTCENTER, 
 (SELECT MAP_CODE3 FROM OCCU_MAP WHERE MAP_TYPE = 'DEP_MAP' AND MAP_CODE1 = CODE)DIVISION, 
 (SELECT MAP_CODE4 FROM OCCU_MAP WHERE MAP_TYPE = 'DEP_MAP' AND MAP_CODE1 = CODE)SECTION, 
 ISNULL((SELECT ID FROM OCCU_MAP WHERE MAP_TYPE = 'DEP_MAP' AND MAP_CODE1 = CODE),0)ID 
 FROM CODE C  
 WHERE C.CATEGORY = 'DEP' AND ISACTIVE = '1' " + obj.SearchParam + @" AND CODE <>'G&A' 
 ORDER BY CODE ";
            // Also converts any '@' inside SearchParam, since the search text is already part of
            // cmd at this point.
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public void UpdateMapping(OccuMap obj, DbConnect dbconn)
        {
            // Rewrites all four map codes and the map type of the OCCU_MAP row with obj.Id.
            // obj.Code goes to MAP_CODE1, as in SaveMapping.
            string cmd = @"UPDATE OCCU_MAP
 SET
 [MAP_CODE1]=@Code1,
 [MAP_CODE2]=@Code2,
 [MAP_CODE3]=@Code3,
 [MAP_CODE4]=@Code4,
 [MAP_TYPE]=@Type
 WHERE ID=@ID ";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "Code1",obj.Code},
                {dbconn.ParamSyntax + "Code2",obj.Code2},
                {dbconn.ParamSyntax + "Code3",obj.Code3},
                {dbconn.ParamSyntax + "Code4",obj.Code4},
                {dbconn.ParamSyntax + "Type",obj.mapType},
                {dbconn.ParamSyntax + "ID",obj.Id}

			};

            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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

        public DataTable GetCostDivSecByDepCode(string Department, DbConnect dbconn)
        {
            // For one department's DEP_MAP row, returns the cost centre, division and section
            // codes, each next to its trimmed description from categories CST, DIV and SEC. A code
            // with no matching description row gives NULL in that column.
            string cmd = @"SELECT MAP_CODE2 CCODE, 
 (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY = 'CST' AND CODE = MAP_CODE2)CDESC, 
 MAP_CODE3 DCODE, 
 (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY = 'DIV' AND CODE = MAP_CODE3)DDESC, 
 MAP_CODE4 SCODE, 
 (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY = 'SEC' AND CODE = MAP_CODE4)SDESC 
 FROM OCCU_MAP WHERE MAP_CODE1 = @MAP_CODE1 AND MAP_TYPE = 'DEP_MAP' ";

            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() 
			{ 
				{dbconn.ParamSyntax + "MAP_CODE1",Department}, 
			}; 

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            finally
            {
                param = null;
            }
            return dt;

        }

        public int LoadCountBatch(Code obj, DbConnect dbconn)
        {
            int count = 0;
            // Counts category rows matching obj.SearchBy. {SEARCH} is substituted after the '@'
            // replacement, so SearchBy reaches the database as written. It must be a complete
            // condition because it follows AND, for example "1=1" for no extra filter or "CODE
            // LIKE 'A%'".
            string cmd = @" SELECT Count(ID) 
 FROM CODE
 WHERE CATEGORY = @CATEGORY  AND {SEARCH}";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "CATEGORY",obj.Category.Code}
			};
            cmd = cmd.Replace("{SEARCH}", obj.SearchBy);

            try
            {
                dbconn.ExecuteScalar(cmd, dbconn.dbTrans, ref  count, param);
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
            
            return count;
        }

        public DataTable LoadCasualBatch(Code obj, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            
            // Pages through the same filter as LoadCountBatch: matches are numbered by ID and RANK
            // BETWEEN Start AND End is inclusive at both ends. Example: Start 11 and End 20 return
            // the 11th to 20th matches, ten rows. ISNULL reports a missing active flag as 0.
            string cmd = @" SELECT * FROM (SELECT ID, RTRIM(CODE)CODE,RTRIM([DESC])[DESC],ISNULL(ISACTIVE,0)ISACTIVE, ROW_NUMBER() OVER (ORDER BY ID) AS RANK 
 FROM CODE
 WHERE CATEGORY = @CATEGORY AND {SEARCH}) AS CODE WHERE RANK BETWEEN @START AND @END";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "CATEGORY",obj.Category.Code},
                {dbconn.ParamSyntax + "START",obj.Start},
                {dbconn.ParamSyntax + "END" ,obj.End}
			};
            // Substituted after the '@' replacement, as in LoadCountBatch, so SearchBy is not
            // converted.
            cmd = cmd.Replace("{SEARCH}", obj.SearchBy);
            
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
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
            
            return dbtable;
        }

        public DataTable LoadCodeByCategory(string Category, DbConnect dbconn)
        {
            // Returns only the right-trimmed codes of the category, without descriptions or active
            // filtering.
            string cmd = @"SELECT RTRIM(CODE)CODE FROM CODE WHERE CATEGORY=@CATEGORY";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "CATEGORY",Category}
			};
            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public DataTable CheckSalaryRange(string Code, DbConnect dbconn)
        {
            // String-keyed form of the salary range lookup for one SAL code, binding the value
            // through the tablename-based key.
            string cmd = @"SELECT MAXSAL,MINSAL FROM CODE WHERE CODE=@CODE AND CATEGORY='SAL'";
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + tablename,Code}
			};
            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public void UpdateDescByCodeAndCategory(Code obj, DbConnect dbconn)
        {
            // Sets the description on every row holding this code and category, so duplicated
            // pairs all receive the new text.
            string cmd = @"
 UPDATE 
 CODE
 SET 
 [DESC] = @DESC 
 WHERE CODE = @CODE AND CATEGORY=@CATEGORY ";


            cmd = cmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
			{
				{dbconn.ParamSyntax + tablename,obj.CODE},
                {dbconn.ParamSyntax + "DESC",obj.DESC},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category.Code}
			};
            try
            {
                dbconn.ExecuteNonQuery(cmd, dbconn.dbTrans, param);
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

        public DataTable LoadAllCode(string Category, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            // Category is placed inside IN ('...') as text, not bound. A single value gives IN
            // ('LEA'), and LEA','SAL gives IN ('LEA','SAL'). Only active rows are returned, and
            // the text has no placeholder to convert.
            string cmd = @" SELECT RTRIM(CODE)CODE,RTRIM([DESC])[DESC],CATEGORY FROM CODE WHERE CATEGORY IN ('" + Category + "')  AND [ISACTIVE]= 1 ";
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable);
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
            return dbtable;
        }

        public DataTable GetLeaveSchemeByEmploymentType(string EmpType, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();

            // Returns MAP_CODE2 of every ETT_LS mapping for the employment type. Several rows come
            // back when several schemes are mapped.
            string cmd = "SELECT MAP_CODE2 FROM OCCU_MAP WHERE MAP_TYPE = 'ETT_LS' AND MAP_CODE1 =@MAP_CODE1";

            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "MAP_CODE1",EmpType}
			};
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dbtable;
        }

        public DataTable GetPayGroupByEmploymentType(string EmpType, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            
            // Same lookup as GetLeaveSchemeByEmploymentType but for map type ETT_PGP, returning
            // each mapped MAP_CODE2 for the employment type.
            string cmd = "SELECT MAP_CODE2 FROM OCCU_MAP WHERE MAP_TYPE = 'ETT_PGP' AND MAP_CODE1 =@MAP_CODE1";
            
            cmd = cmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
			{
				{dbconn.ParamSyntax + "MAP_CODE1",EmpType}
			};
            try
            {
                dbconn.FillTable(cmd, dbconn.dbTrans, dbtable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dbtable;
        }
    }
}
