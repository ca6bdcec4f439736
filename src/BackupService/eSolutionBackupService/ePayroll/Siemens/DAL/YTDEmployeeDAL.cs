/*
 * Reads and updates rows of the YTDEMPL table through a DbConnect and exposes one loaded row as
 * typed properties. The bool-returning load methods replace the single table in the shared dataSet
 * and point currentRow at its first row. Rewind and MoveNext then walk that table's default view;
 * getters read currentRow and fall back to 0 or an empty string on any failure, while setters
 * write into both currentRow and the shared param dictionary. Apart from GetYTDValue, which maps a
 * field name to a property, the other methods build SQL or name a stored procedure, fill and
 * return a new DataTable or execute a statement, turn a non-blank dbconn.ErrMsg into an exception,
 * and set param to null in a finally block. Most of the ad-hoc SQL is written with @ placeholders
 * that are swapped for dbconn.ParamSyntax before it runs.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using System.Collections;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// 说明：实体类YTDEmployeeDAL。
    /// </summary>
    public class YTDEmployeeDAL
    {
        #region 字段名列表
        /// <summary>
        /// 字段名列表
        /// </summary>
        public class ColumnNames
        {
            /// <summary>
            /// Each constant's value equals its own name and is used to index currentRow in the
            /// properties below. A renamed YTDEMPL column therefore needs only its string value
            /// changed here, but the SQL text in the methods names columns directly and does not
            /// use these constants.
            /// </summary>
            public const string EMP_CODE = "EMP_CODE";
            public const string PERIOD = "PERIOD";
            public const string CYCLE = "CYCLE";
            public const string CPFOWWAGE = "CPFOWWAGE";
            public const string CPFAWWAGE = "CPFAWWAGE";
            public const string EMPLOYEECPF = "EMPLOYEECPF";
            public const string EMPLOYERCPF = "EMPLOYERCPF";
            public const string OTWAGE = "OTWAGE";
            public const string NPLWAGE = "NPLWAGE";
            public const string NPLDAY = "NPLDAY";
            public const string ABSENTDAY = "ABSENTDAY";
            public const string WORKDAY = "WORKDAY";           
            public const string GROSSWAGE = "GROSSWAGE";
            public const string GRP_BASIC = "GRP_BASIC";
            public const string GRP_ALLOWANCE = "GRP_ALLOWANCE";
            public const string GRP_TOTAL = "GRP_TOTAL";
            public const string GRP_C_SHIFT = "GRP_C_SHIFT";
            public const string GRP_1_SHIFT = "GRP_1_SHIFT";
            public const string GRP_2_SHIFT = "GRP_2_SHIFT";
            public const string GRP_3_SHIFT = "GRP_3_SHIFT";
            public const string GRP_4_SHIFT = "GRP_4_SHIFT";
            public const string GRP_5_SHIFT = "GRP_5_SHIFT";
            public const string GRP_6_SHIFT = "GRP_6_SHIFT";
            public const string GRP_AVG_SHIFT = "GRP_AVG_SHIFT";
            public const string GRP_D_RATE = "GRP_D_RATE";
            public const string GRP_H_RATE = "GRP_H_RATE";
            public const string ACTUAL_AW_PAID = "ACTUAL_AW_PAID";
            public const string OWCPFEMPEE = "OWCPFEMPEE";
            public const string OWCPFEMPER = "OWCPFEMPER";
            public const string AWCPFEMPEE = "AWCPFEMPEE";
            public const string AWCPFEMPER = "AWCPFEMPER";
            public const string NSPOT = "NSPOT";
            public const string NSPSHIFT = "NSPSHIFT";
            public const string NSPALLW = "NSPALLW";
            public const string NSPDAILY = "NSPDAILY";
            public const string NSPRATE = "NSPRATE";
            public const string MSOWAGE = "MSOWAGE";
            public const string MSO = "MSO";
            public const string BONUSP = "BONUSP";
            public const string BONUSPEE = "BONUSPEE";
            public const string BONUSPER = "BONUSPER";
            public const string ADJCPFWAGE = "ADJCPFWAGE";
            public const string CPFMAXBAL = "CPFMAXBAL";
            public const string MSOADDWAGE = "MSOADDWAGE";
            public const string MSOADD = "MSOADD";
            public const string UNIONWAGE = "UNIONWAGE";
            public const string ORI_OWWAGE = "ORI_OWWAGE";
            public const string ORI_AWWAGE = "ORI_AWWAGE";

            /// <summary>
            /// The ID property reads this key column, while UpdateIsLock, UpdateIsLockAllEmpNo and
            /// UpdateYtdByID name the same column as [ID] in their own SQL text.
            /// </summary>
            public const string ID = "ID";

        }
        #endregion
        /// <summary>
        /// Backing field for param. The SQL methods assign a new dictionary at their start and null
        /// in their finally blocks, so between calls it is usually null or holds only what property
        /// setters have put there since.
        /// </summary>
        private Dictionary<string, object> _param;
        private Dictionary<string, object> param
        {
            // Creating the dictionary on first read lets the property setters, which write
            // this.param[...], work even after a method has set the field to null. Indexer
            // assignment also overwrites an existing key instead of throwing on a duplicate.
            get { return _param ?? (_param = new Dictionary<string, object>()); }
            set { _param = value; }
        }

        #region 变量
        /// <summary>
        /// Row read and written by the typed properties, set by the three bool-returning load
        /// methods and by Rewind and MoveNext. While it is null every getter falls into its catch
        /// and returns 0 or an empty string, and every setter throws a NullReferenceException
        /// because the setters have no try block.
        /// </summary>
        private DataRow currentRow = null;
        /// <summary>
        /// Enumerator over the first table's DefaultView, created only by Rewind. The load methods
        /// replace the table without resetting it, so Rewind has to be called after a load before
        /// MoveNext walks the new rows.
        /// </summary>
        private IEnumerator enumerator = null;
        /// <summary>
        /// Holds the single table put in place by LoadNearest, LoadByKeyOverPeriod or the string
        /// overload of LoadByKey, each of which clears Tables first. Rewind and RowCount read
        /// Tables[0] and so expect one of those loads to have run.
        /// </summary>
        protected DataSet dataSet = new DataSet();
        #endregion

        public YTDEmployeeDAL()
        {
        }

      

        /// <summary>
        /// Fills a new table from a stored procedure, choosing SP_GETCPFMAXREP_EN when
        /// dbconn.IsEncrypt is exactly "T" and SP_GETCPFMAXREP otherwise. The table is returned to
        /// the caller and never stored in dataSet, so currentRow and the properties are unaffected.
        /// </summary>
        public DataTable LoadCPFMaxExcessReport(BO.Period PeriodObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>();
            // Parameter names here keep a literal @ prefix, while the ad-hoc SQL methods further
            // down build their names from dbconn.ParamSyntax.
            param.Add("@IRASPERIOD", PeriodObj.Value);

            // The @Encrypt parameter is added only on the same "T" test that picks the _EN
            // procedure below, so the plain procedure receives @IRASPERIOD alone. A value such as
            // "t" or "Y" takes the plain route.
            if (dbconn.IsEncrypt == "T")
            {
                param.Add("@Encrypt", dbconn.IsEncrypt);
            }

            try
            {
                if (dbconn.IsEncrypt == "T") 
                {
                    dbconn.ExecuteStoredProcedure("SP_GETCPFMAXREP_EN", dt, param);
                }
                else dbconn.ExecuteStoredProcedure("SP_GETCPFMAXREP", dt, param);

                // DbConnect reports failure through its ErrMsg text rather than by throwing, so a
                // non-blank message is turned into an Exception here and the table name below is
                // then not set.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
                dt.TableName = "CPFMaxTable";
            }
            finally
            {
                // Runs both on success and after the throw above, so the shared dictionary does
                // not keep this call's parameters.
                param = null;
            }
            return dt;
        }



        /// <summary>
        /// Moves to the first row of the first table's DefaultView and makes it currentRow, so a
        /// caller reads the first row before its first MoveNext call. With three rows, Rewind shows
        /// row 0, MoveNext returns true for rows 1 and 2, and then returns false. An empty view
        /// leaves both currentRow and enumerator null, so MoveNext returns false and the getters
        /// return their defaults.
        /// </summary>
        public void Rewind()
        {
            // Clearing both first means that when the view is empty, Rewind drops any row kept
            // from an earlier load instead of leaving it readable.
            currentRow = null;
            enumerator = null;
            if (dataSet.Tables[0]!=null)
	        {
                if (dataSet.Tables[0].DefaultView.Count > 0)
                {
                    // DefaultView applies any Sort or RowFilter set on the view, whereas the load
                    // methods take Rows[0] directly. The two agree only while the view is left
                    // unsorted and unfiltered.
                    enumerator = dataSet.Tables[0].DefaultView.GetEnumerator();
                    enumerator.MoveNext();
                    DataRowView v = enumerator.Current as DataRowView;
                    currentRow = v.Row;
                }
	        }
         
        }

        /// <summary>
        /// Advances the enumerator set up by Rewind and returns true with currentRow on the new
        /// row. At the end it returns false and currentRow stays on the last row. Without a prior
        /// Rewind it returns false and changes nothing.
        /// </summary>
        public bool MoveNext()
        {
            bool result = false;

            if (enumerator != null)
            {
                if (enumerator.MoveNext())
                {
                    DataRowView v = enumerator.Current as DataRowView;
                    currentRow = v.Row;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts the rows of the default view rather than of the table, so it equals the number of
        /// rows Rewind and MoveNext visit. Deleted and filtered-out rows are not counted.
        /// </summary>
        public int RowCount
        {
            get
            {
                int result = 0;

                if (dataSet.Tables[0] != null)
                {
                    result = dataSet.Tables[0].DefaultView.Count;
                }

                return result;

            }
        }
     
      
        /// <summary>
        /// Loads every YTDEMPL row of one employee, ordered by how far its PERIOD is from the
        /// requested one, and points currentRow at the closest. For rows at periods 5, 9 and 12 and
        /// a request of 10, DIFF is 5, 1 and 2, so the row at 9 comes first and 12 second. Rows
        /// with the same DIFF, such as 8 and 12 around 10, have no defined order between them.
        /// </summary>
        public virtual bool LoadNearest(
            string EMP_CODE,
            string PERIOD,
            DbConnect dbconn   )
        {            
            bool result = false;

            DataTable dtbl = new DataTable();
            // A local dictionary that hides the param field, so this load leaves the values
            // collected by property setters alone.
            Dictionary<string, object> param = new Dictionary<string, object>();

            if (EMP_CODE == null)
                EMP_CODE = "";
            if (PERIOD == null)
                PERIOD = "";
            
            param.Add("@EMP_CODE", EMP_CODE);
            param.Add("@PERIOD", PERIOD);

            // The query casts PERIOD to INT and subtracts the parameter, so it relies on the
            // employee's PERIOD values being numeric text. Parameter names are written with @
            // directly rather than through dbconn.ParamSyntax.
            dbconn.FillTable("SELECT ABS(CAST(PERIOD AS INT)-@PERIOD) AS DIFF, * FROM YTDEMPL WHERE EMP_CODE = @EMP_CODE ORDER BY DIFF;", false, ref dtbl, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw (new Exception(dbconn.ErrMsg.Trim()));
            }
            // Replacing the only table drops the rows and unsaved edits from an earlier load.
            dataSet.Tables.Clear();
            dataSet.Tables.Add(dtbl);

            // When nothing matched, currentRow is left as it was, so after an earlier successful
            // load the getters still return that older row's values. The false result is the only
            // sign of the miss.
            if (dataSet.Tables[0].Rows.Count > 0)
            {              
                currentRow = dataSet.Tables[0].Rows[0];
                result = true;
            }

            param.Clear();
            
            return result;
        }

        /// <summary>
        /// Loads all rows of the employee whose PERIOD is at or after the given one and makes the
        /// first returned row current. The SQL has no ORDER BY, so which row comes first is up to
        /// the database; Rewind and MoveNext reach the rest. Null arguments become empty strings
        /// and, as in LoadNearest, a miss leaves currentRow unchanged.
        /// </summary>
        public virtual bool LoadByKeyOverPeriod(
        string EMP_CODE,        
        string PERIOD,             
        DbConnect dbconn)
        {
            bool result = false;

            DataTable dtblOut = new DataTable();
            Dictionary<string, object> param = new Dictionary<string, object>();

            if (EMP_CODE == null)
                EMP_CODE = "";
            if (PERIOD == null)
                PERIOD = "";

            param.Add("@EMP_CODE", EMP_CODE);          
            param.Add("@PERIOD", PERIOD);          

            dbconn.FillTable("SELECT * FROM YTDEMPL WHERE EMP_CODE = @EMP_CODE AND PERIOD >= @PERIOD", false, ref dtblOut, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw (new Exception(dbconn.ErrMsg.Trim()));
            }
             
            dataSet.Tables.Clear();
            dataSet.Tables.Add(dtblOut);

            if (dataSet.Tables[0].Rows.Count > 0)
            {
                currentRow = dataSet.Tables[0].Rows[0];
                result = true;
            }

            param.Clear();

            return result;
        }

        /// <summary>
        /// Returns the named amount from YTD_Obj, not from this instance, by trimming and
        /// upper-casing CFIELD and matching it to a property, so " grp_basic " reads
        /// YTD_Obj.GRP_BASIC. A name with no case, such as NSPRATE, EMP_CODE or ID, returns 0, as
        /// does a matched property whose getter falls back to 0. A null CFIELD throws a
        /// NullReferenceException at ToUpper, and a null YTD_Obj throws once a case matches.
        /// </summary>
        public double GetYTDValue(string CFIELD, YTDEmployeeDAL YTD_Obj)
        {
            double val = 0;

            switch (CFIELD.ToUpper().Trim())
            {
                case "CPFOWWAGE":
                    val = YTD_Obj.CPFOWWAGE;
                    break;
                case "CPFAWWAGE":
                    val = YTD_Obj.CPFAWWAGE;
                    break;
                case "EMPLOYEECPF":
                    val = YTD_Obj.EMPLOYEECPF;
                    break;
                case "EMPLOYERCPF":
                    val = YTD_Obj.EMPLOYERCPF;                   
                    break;
                case "OTWAGE":
                    val = YTD_Obj.OTWAGE;                   
                    break;
                case "NPLWAGE":
                    val = YTD_Obj.NPLWAGE;
                    break;
                case "NPLDAY":
                    val = YTD_Obj.NPLDAY;
                    break;
                case "ABSENTDAY":
                    val = YTD_Obj.ABSENTDAY;
                    break;
                case "GROSSWAGE":
                    val = YTD_Obj.GROSSWAGE;
                    break;
                case "GRP_BASIC":
                    val = YTD_Obj.GRP_BASIC;
                    break;
                case "GRP_ALLOWANCE":
                    val = YTD_Obj.GRP_ALLOWANCE;
                    break;                      
                case "WORKDAY":
                    val = YTD_Obj.WORKDAY;
                    break;                                   
                case "GRP_TOTAL":
                    val = YTD_Obj.GRP_TOTAL;
                    break;
                case "GRP_C_SHIFT":
                    val = YTD_Obj.GRP_C_SHIFT;
                    break;
                case "GRP_1_SHIFT":
                    val = YTD_Obj.GRP_1_SHIFT;
                    break;
                case "GRP_2_SHIFT":
                    val = YTD_Obj.GRP_2_SHIFT;
                    break;
                case "GRP_3_SHIFT":
                    val = YTD_Obj.GRP_3_SHIFT;
                    break;
                case "GRP_4_SHIFT":
                    val = YTD_Obj.GRP_4_SHIFT;
                    break;
                case "GRP_5_SHIFT":
                    val = YTD_Obj.GRP_5_SHIFT;
                    break;
                case "GRP_6_SHIFT":
                    val = YTD_Obj.GRP_6_SHIFT;
                    break;
                case "GRP_AVG_SHIFT":
                    val = YTD_Obj.GRP_AVG_SHIFT;
                    break;
                case "GRP_D_RATE":
                    val = YTD_Obj.GRP_D_RATE;
                    break;
                case "GRP_H_RATE":
                    val = YTD_Obj.GRP_H_RATE;
                    break;
                case "ACTUAL_AW_PAID":
                    val = YTD_Obj.ACTUAL_AW_PAID;
                    break;
                case "OWCPFEMPEE":
                    val = YTD_Obj.OWCPFEMPEE;
                    break;
                case "OWCPFEMPER":
                    val = YTD_Obj.OWCPFEMPER;
                    break;
                case "AWCPFEMPEE":
                    val = YTD_Obj.AWCPFEMPEE;
                    break;
                case "AWCPFEMPER":
                    val = YTD_Obj.AWCPFEMPER;
                    break;
                case "NSPOT":
                    val = YTD_Obj.NSPOT;
                    break;
                case "NSPSHIFT":
                    val = YTD_Obj.NSPSHIFT;
                    break;
                case "NSPALLW":
                    val = YTD_Obj.NSPALLW;
                    break;
                case "NSPDAILY":
                    val = YTD_Obj.NSPDAILY;
                    break;
                case "MSOWAGE":
                    val = YTD_Obj.MSOWAGE;
                    break;
                case "MSO":
                    val = YTD_Obj.MSO;
                    break;
                case "BONUSP":
                    val = YTD_Obj.BONUSP;
                    break;
                case "BONUSPEE":
                    val = YTD_Obj.BONUSPEE;
                    break;
                case "BONUSPER":
                    val = YTD_Obj.BONUSPER;
                    break;
                case "ADJCPFWAGE":
                    val = YTD_Obj.ADJCPFWAGE;
                    break;
                case "CPFMAXBAL":
                    val = YTD_Obj.CPFMAXBAL;
                    break;
                case "MSOADDWAGE":
                    val = YTD_Obj.MSOADDWAGE;
                    break;
                case "MSOADD":
                    val = YTD_Obj.MSOADD;
                    break;
                case "UNIONWAGE":
                    val = YTD_Obj.UNIONWAGE;
                    break;
                case "ORI_OWWAGE":
                    val = YTD_Obj.ORI_OWWAGE;
                    break;
                case "ORI_AWWAGE":
                    val = YTD_Obj.ORI_AWWAGE;
                    break;
        	}

            return val;
        }
        /// <summary>
        /// Loads the rows matching employee, period and cycle exactly and makes the first one
        /// current. Unlike LoadNearest and LoadByKeyOverPeriod, null arguments are passed to
        /// FillTable as they are, not turned into empty strings. The shared dataSet is replaced,
        /// and a miss leaves currentRow unchanged, as in the other loaders.
        /// </summary>
        public virtual bool LoadByKey(
            string EMP_CODE,        
            string PERIOD,
            string CYCLE,
           DbConnect dbconn)
        {
           bool result = false;

           DataTable dtbl = new DataTable();
           Dictionary<string, object> param = new Dictionary<string, object>();

              
               param.Add("@EMP_CODE",EMP_CODE );
             
               param.Add("@PERIOD",PERIOD );
              
               param.Add("@CYCLE",CYCLE );
                    
               dbconn.FillTable("SELECT * FROM YTDEMPL WHERE EMP_CODE = @EMP_CODE AND PERIOD = @PERIOD AND CYCLE = @CYCLE;", false, ref dtbl, param);
               if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
               {
                   throw (new Exception(dbconn.ErrMsg.Trim()));
               }
             
               dataSet.Tables.Clear();
               dataSet.Tables.Add(dtbl);

            if (dataSet.Tables[0].Rows.Count > 0)
            {
                currentRow = dataSet.Tables[0].Rows[0];
                result = true;
            }

            param.Clear();

            return result;
       }

        /// <summary>
        /// Returns the rows for the employee, period and cycle of a YearToDate object in a new
        /// table, passing dbconn.dbTrans to FillTable. It does not touch dataSet, currentRow or the
        /// properties.
        /// </summary>
        public DataTable LoadByKey(Lorrerex.eSolution.ePayroll.BO.YearToDate obj, DbConnect dbconn)
        {

            DataTable dt = new DataTable();

            String strSQLCommand = "SELECT * FROM YTDEMPL WHERE EMP_CODE = @EMP_CODE AND PERIOD = @PERIOD AND CYCLE = @CYCLE";
            // Every @ in the text becomes the connection's parameter prefix, and the dictionary
            // keys are built with the same prefix so they match. If ParamSyntax were ":",
            // @EMP_CODE would become :EMP_CODE and the key would be :EMP_CODE as well.
            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();

            param.Add(dbconn.ParamSyntax + "EMP_CODE", obj.EMP_CODE);         
            // The period is passed as obj.Period.Value and the cycle as obj.Cycle.Code, so
            // obj.Period and obj.Cycle must not be null.
            param.Add(dbconn.ParamSyntax + "PERIOD", obj.Period.Value);             
            param.Add(dbconn.ParamSyntax + "CYCLE", obj.Cycle.Code);

            try
            {
                dbconn.FillTable(strSQLCommand, dbconn.dbTrans, ref dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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

            return dt;
        }



        public virtual int ID
        {
            get {
                try { return (int)currentRow[ColumnNames.ID]; }
                catch {  return 0; }
            }
            set { this.param["@ID"] = value; }
        }



        public virtual string EMP_CODE
        {
            get {
                try { return (string)currentRow[ColumnNames.EMP_CODE]; }
                catch {  return ""; }
            }
            set {
                currentRow[ColumnNames.EMP_CODE] = value ;
                this.param["@EMP_CODE"] = value;
            }
        }
         
        /// <summary>
        /// Same pattern as EMP_CODE. This is the period text that LoadNearest casts to INT and the
        /// other loaders compare against.
        /// </summary>
        public virtual string PERIOD
        {
            get {
                try { return (string)currentRow[ColumnNames.PERIOD]; }
                catch {  return ""; }
            }
            set {
                currentRow[ColumnNames.PERIOD] = value ;
                this.param["@PERIOD"] = value;
            }
        }
         
        /// <summary>
        /// Cycle text of the current row. LoadByKey and UpdateCPF match it exactly, together with
        /// employee and period.
        /// </summary>
        public virtual string CYCLE
        {
            get {
                try { return (string)currentRow[ColumnNames.CYCLE]; }
                catch {  return ""; }
            }
            set {
                currentRow[ColumnNames.CYCLE] = value ;
                this.param["@CYCLE"] = value;
            }
        }
         
        /// <summary>
        /// The getter unboxes with (double), which succeeds only when the column really holds a
        /// double. A decimal, int or DBNull value throws inside the try and comes back as 0, the
        /// same as a missing column. This is one of the three amounts summed by the YTDEMPL report
        /// method and written by UpdateYtdByID.
        /// </summary>
        public virtual double CPFOWWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.CPFOWWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.CPFOWWAGE] = value ;
                this.param["@CPFOWWAGE"] = value;
            }
        }
          
        /// <summary>
        /// Like CPFOWWAGE, it is summed by YTDEMPL and set in the database by UpdateYtdByID. This
        /// setter changes only the in-memory row and param, not the database.
        /// </summary>
        public virtual double CPFAWWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.CPFAWWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.CPFAWWAGE] = value ;
                this.param["@CPFAWWAGE"] = value;
            }
        }
         
        /// <summary>
        /// EMPLOYEECPF and EMPLOYERCPF are the pair that UpdateCPF writes straight to the table by
        /// employee, period and cycle. Values set through these properties reach only currentRow
        /// and param.
        /// </summary>
        public virtual double EMPLOYEECPF
        {
            get {
                try { return (double)currentRow[ColumnNames.EMPLOYEECPF]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.EMPLOYEECPF] = value ;
                this.param["@EMPLOYEECPF"] = value;
            }
        }
         
        public virtual double EMPLOYERCPF
        {
            get {
                try { return (double)currentRow[ColumnNames.EMPLOYERCPF]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.EMPLOYERCPF] = value ;
                this.param["@EMPLOYERCPF"] = value;
            }
        }
         
        /// <summary>
        /// GetYTDValue reaches this property through its "OTWAGE" case. The value is 0 both for a
        /// true zero and for a column that could not be read, and callers cannot tell the two
        /// apart.
        /// </summary>
        public virtual double OTWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.OTWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.OTWAGE] = value ;
                this.param["@OTWAGE"] = value;
            }
        }
         
        public virtual double NPLWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.NPLWAGE]; }
                catch {  return 0; }
            }
            set
            {
                currentRow[ColumnNames.NPLWAGE] = value;
                this.param["@NPLWAGE"] = value;
            }
        }
         
        /// <summary>
        /// Kept as a double like the amount columns, so an integer-typed column would make this
        /// getter return 0 through the failed unbox.
        /// </summary>
        public virtual double NPLDAY
        {
            get {
                try { return (double)currentRow[ColumnNames.NPLDAY]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.NPLDAY] = value ;
                this.param["@NPLDAY"] = value;
            }
        }
         
        public virtual double ABSENTDAY
        {
            get {
                try { return (double)currentRow[ColumnNames.ABSENTDAY]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.ABSENTDAY] = value ;
                this.param["@ABSENTDAY"] = value;
            }
        }
         
        public virtual double WORKDAY
        {
            get {
                try { return (double)currentRow[ColumnNames.WORKDAY]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.WORKDAY] = value ;
                this.param["@WORKDAY"] = value;
            }
        }          
        public virtual double GROSSWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.GROSSWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GROSSWAGE] = value ;
                this.param["@GROSSWAGE"] = value;
            }
        }
         
        public virtual double GRP_BASIC
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_BASIC]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GRP_BASIC] = value ;
                this.param["@GRP_BASIC"] = value;
            }
        }
         
        public virtual double GRP_ALLOWANCE
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_ALLOWANCE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GRP_ALLOWANCE] = value ;
                this.param["@GRP_ALLOWANCE"] = value;
            }
        }
          
        /// <summary>
        /// The row stores GRP_TOTAL on its own. Nothing here adds GRP_BASIC and GRP_ALLOWANCE
        /// together, so setting those two does not change this value.
        /// </summary>
        public virtual double GRP_TOTAL
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_TOTAL]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.GRP_TOTAL] = value ;
                this.param["@GRP_TOTAL"] = value;
            }
        }
         
        /// <summary>
        /// GRP_C_SHIFT and GRP_1_SHIFT to GRP_6_SHIFT each map to a separate column. GRP_AVG_SHIFT
        /// is likewise read from its own column and not computed from them.
        /// </summary>
        public virtual double GRP_C_SHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_C_SHIFT]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.GRP_C_SHIFT] = value ;
                this.param["@GRP_C_SHIFT"] = value;
            }
        }
         
        public virtual double GRP_1_SHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_1_SHIFT]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.GRP_1_SHIFT] = value ;
                this.param["@GRP_1_SHIFT"] = value;
            }
        }
         
        public virtual double GRP_2_SHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_2_SHIFT]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GRP_2_SHIFT] = value ;
                this.param["@GRP_2_SHIFT"] = value;
            }
        }
         
        public virtual double GRP_3_SHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_3_SHIFT]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GRP_3_SHIFT] = value ;
                this.param["@GRP_3_SHIFT"] = value;
            }
        }
         
        public virtual double GRP_4_SHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_4_SHIFT]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GRP_4_SHIFT] = value ;
                this.param["@GRP_4_SHIFT"] = value;
            }
        }
         
        public virtual double GRP_5_SHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_5_SHIFT]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GRP_5_SHIFT] = value ;
                this.param["@GRP_5_SHIFT"] = value;
            }
        }
         
        public virtual double GRP_6_SHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_6_SHIFT]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GRP_6_SHIFT] = value ;
                this.param["@GRP_6_SHIFT"] = value;
            }
        }
         
        public virtual double GRP_AVG_SHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_AVG_SHIFT]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.GRP_AVG_SHIFT] = value ;
                this.param["@GRP_AVG_SHIFT"] = value;
            }
        }
          
        public virtual double GRP_D_RATE
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_D_RATE]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.GRP_D_RATE] = value ;
                this.param["@GRP_D_RATE"] = value;
            }
        }
         
        public virtual double GRP_H_RATE
        {
            get {
                try { return (double)currentRow[ColumnNames.GRP_H_RATE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.GRP_H_RATE] = value ;
                this.param["@GRP_H_RATE"] = value;
            }
        }
         
        /// <summary>
        /// Third amount written by UpdateYtdByID and summed in the YTDEMPL report. GetPivotYTD
        /// returns it through RTRIM as text instead.
        /// </summary>
        public virtual double ACTUAL_AW_PAID
        {
            get {
                try { return (double)currentRow[ColumnNames.ACTUAL_AW_PAID]; }
                catch {  return 0;  
                }
            }
            set {
                currentRow[ColumnNames.ACTUAL_AW_PAID] = value ;
                this.param["@ACTUAL_AW_PAID"] = value;
            }
        }
         
        /// <summary>
        /// The four OW/AW employee and employer columns are separate from EMPLOYEECPF and
        /// EMPLOYERCPF, and UpdateCPF changes only that latter pair.
        /// </summary>
        public virtual double OWCPFEMPEE
        {
            get {
                try { return (double)currentRow[ColumnNames.OWCPFEMPEE]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.OWCPFEMPEE] = value ;
                this.param["@OWCPFEMPEE"] = value;
            }
        }
         
        public virtual double OWCPFEMPER
        {
            get {
                try { return (double)currentRow[ColumnNames.OWCPFEMPER]; }
                catch {  return 0;   }
            }
            set {
                currentRow[ColumnNames.OWCPFEMPER] = value ;
                this.param["@OWCPFEMPER"] = value;
            }
        }
          
        public virtual double AWCPFEMPEE
        {
            get {
                try { return (double)currentRow[ColumnNames.AWCPFEMPEE]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.AWCPFEMPEE] = value ;
                this.param["@AWCPFEMPEE"] = value;
            }
        }
         
        public virtual double AWCPFEMPER
        {
            get {
                try { return (double)currentRow[ColumnNames.AWCPFEMPER]; }
                catch {  return 0;   }
            }
            set {
                currentRow[ColumnNames.AWCPFEMPER] = value ;
                this.param["@AWCPFEMPER"] = value;
            }
        }
          
        public virtual double NSPOT
        {
            get {
                try { return (double)currentRow[ColumnNames.NSPOT]; }
                catch {  return 0;   }
            }
            set {
                currentRow[ColumnNames.NSPOT] = value ;
                this.param["@NSPOT"] = value;
            }
        }
         
        public virtual double NSPSHIFT
        {
            get {
                try { return (double)currentRow[ColumnNames.NSPSHIFT]; }
                catch {  return 0;   }
            }
            set {
                currentRow[ColumnNames.NSPSHIFT] = value ;
                this.param["@NSPSHIFT"] = value;
            }
        }
         
        public virtual double NSPALLW
        {
            get {
                try { return (double)currentRow[ColumnNames.NSPALLW]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.NSPALLW] = value ;
                this.param["@NSPALLW"] = value;
            }
        }
         
        public virtual double NSPDAILY
        {
            get {
                try { return (double)currentRow[ColumnNames.NSPDAILY]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.NSPDAILY] = value ;
                this.param["@NSPDAILY"] = value;
            }
        }      
        /// <summary>
        /// NSPRATE is the only double property with no case in GetYTDValue, so it can be read only
        /// through this property.
        /// </summary>
        public virtual double NSPRATE
        {
            get {
                try { return (double)currentRow[ColumnNames.NSPRATE]; }
                catch {  return 0;   }
            }
            set {
                currentRow[ColumnNames.NSPRATE] = value ;
                this.param["@NSPRATE"] = value;
            }
        }
         
        public virtual double MSOWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.MSOWAGE]; }
                catch {  return 0;   }
            }
            set {
                currentRow[ColumnNames.MSOWAGE] = value ;
                this.param["@MSOWAGE"] = value;
            }
        }
         
        public virtual double MSO
        {
            get {
                try { return (double)currentRow[ColumnNames.MSO]; }
                catch {  return 0;   }
            }
            set {
                currentRow[ColumnNames.MSO] = value ;
                this.param["@MSO"] = value;
            }
        }
         
        public virtual double BONUSP
        {
            get {
                try { return (double)currentRow[ColumnNames.BONUSP]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.BONUSP] = value ;
                this.param["@BONUSP"] = value;
            }
        }
         
        public virtual double BONUSPEE
        {
            get {
                try { return (double)currentRow[ColumnNames.BONUSPEE]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.BONUSPEE] = value ;
                this.param["@BONUSPEE"] = value;
            }
        }
         
        public virtual double BONUSPER
        {
            get {
                try { return (double)currentRow[ColumnNames.BONUSPER]; }
                catch {  return 0;   }
            }
            set {
                currentRow[ColumnNames.BONUSPER] = value ;
                this.param["@BONUSPER"] = value;
            }
        }
         
        public virtual double ADJCPFWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.ADJCPFWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.ADJCPFWAGE] = value ;
                this.param["@ADJCPFWAGE"] = value;
            }
        }
         
        public virtual double CPFMAXBAL
        {
            get {
                try { return (double)currentRow[ColumnNames.CPFMAXBAL]; }
                catch {  return 0;  }
            }
            set {
                currentRow[ColumnNames.CPFMAXBAL] = value ;
                this.param["@CPFMAXBAL"] = value;
            }
        }
         
        public virtual double MSOADDWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.MSOADDWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.MSOADDWAGE] = value ;
                this.param["@MSOADDWAGE"] = value;
            }
        }
         
        public virtual double MSOADD
        {
            get {
                try { return (double)currentRow[ColumnNames.MSOADD]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.MSOADD] = value ;
                this.param["@MSOADD"] = value;
            }
        }
         
        public virtual double UNIONWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.UNIONWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.UNIONWAGE] = value ;
                this.param["@UNIONWAGE"] = value;
            }
        }
         
        /// <summary>
        /// Stored separately from CPFOWWAGE and CPFAWWAGE. UpdateYtdByID overwrites only the latter
        /// pair and leaves ORI_OWWAGE and ORI_AWWAGE as they were.
        /// </summary>
        public virtual double ORI_OWWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.ORI_OWWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.ORI_OWWAGE] = value ;
                this.param["@ORI_OWWAGE"] = value;
            }
        }
         
        public virtual double ORI_AWWAGE
        {
            get {
                try { return (double)currentRow[ColumnNames.ORI_AWWAGE]; }
                catch {  return 0; }
            }
            set {
                currentRow[ColumnNames.ORI_AWWAGE] = value ;
                this.param["@ORI_AWWAGE"] = value;
            }
        }

        /// <summary>
        /// Builds and runs a report query that sums CPFOWWAGE, CPFAWWAGE and ACTUAL_AW_PAID per
        /// employee, joining YTDEMPL to EMPSERV on period and employee, with zero, one or two extra
        /// grouping columns labelled GB1 and GB2. It changes the caller's reportUtil: "COMPANY"
        /// becomes "COM", and with only GroupBy2 filled, GroupBy2's value is copied into GroupBy1.
        /// </summary>
        public DataTable YTDEMPL(BO.Cycle cycle, BO.Company company, BO.ReportUtility reportUtil, List<BO.Period> periodlst, List<BO.Employee> emplst, DbConnect dbconn)
        {
            int NumOfGroup = 0;
            // GroupBy1 counts when it is non-empty, even if it holds only spaces, while GroupBy2
            // counts only when it has a non-space character. GroupBy1 "DEPT" with GroupBy2 "  "
            // gives 1; both filled gives 2.
            NumOfGroup = !string.IsNullOrEmpty(reportUtil.GroupBy1) == true && reportUtil.GroupBy1 != "" ? 1 + NumOfGroup : NumOfGroup;
            NumOfGroup = !string.IsNullOrEmpty(reportUtil.GroupBy2) == true && reportUtil.GroupBy2.Trim() != "" ? 1 + NumOfGroup : NumOfGroup;
            
            // The mapping comes after counting, so it does not change NumOfGroup. The mapped code
            // is what the helpers below and the @GroupBy parameters receive.
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            // With GroupBy1 empty and GroupBy2 "COM", the count is 1 and GroupBy1 becomes "COM",
            // so the single-group branch can always use GroupColumn1 and @GroupBy1.
            if (NumOfGroup == 1 && string.IsNullOrEmpty(reportUtil.GroupBy1))
                reportUtil.GroupBy1 = reportUtil.GroupBy2;

            // Both group codes are turned into EMPSERV column names by these helpers and then
            // written into the SQL as identifiers. Each result therefore has to name a real
            // EMPSERV column whenever its group is in use.
            string GroupColumn1 = DAL.EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string GroupColumn2 = DAL.EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));

            string strSQL = "SELECT EMP_CODE, SUM(CPFOWWAGE) CPFOWWAGE, SUM(CPFAWWAGE) CPFAWWAGE, SUM(ACTUAL_AW_PAID) ACTUAL_AW_PAID ";
            if (NumOfGroup == 1)
            {
                reportUtil.GroupBy1 = reportUtil.GroupBy1 != "" ? reportUtil.GroupBy1.Trim() : reportUtil.GroupBy2.Trim();

                // GB1 is the trimmed group value followed by its description in brackets, looked
                // up in CODE by that value and by the category in @GroupBy1. A value D01 whose
                // CODE description is Sales gives "D01 (Sales)".
                strSQL += ",RTRIM(EMPSERV." + GroupColumn1 + ") + ' (' + \r\n(SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + GroupColumn1 + " AND  CATEGORY= @GroupBy1) +')'  GB1 \r\n";
            }
            if (NumOfGroup == 2)
            {
                // Two groups add GB1 and GB2 the same way, each with its own category parameter.
                strSQL += ",RTRIM(EMPSERV." + GroupColumn1 + ") + ' (' + \r\n(SELECT RTRIM([DESC]) FROM CODE WHERE CODE= EMPSERV." + GroupColumn1 + " AND  CATEGORY= @GroupBy1 ) + ')' GB1 \r\n,RTRIM(EMPSERV." + GroupColumn2 + ") + ' (' + \r\n(SELECT RTRIM([DESC]) FROM CODE WHERE CODE= EMPSERV." + GroupColumn2 + " AND  CATEGORY= @GroupBy2 ) + ')' GB2 \r\n";
            }

            // Period and employee bounds are both inclusive. The join ties each YTDEMPL row to the
            // EMPSERV row of the same employee and period, so a YTDEMPL row with no matching
            // EMPSERV row is left out.
            strSQL += "from YTDEMPL,EMPSERV where YTDEMPL.PERIOD=EMPSERV.PERIOD and YTDEMPL.EMP_CODE=EMPSERV.EMP_NO \r\nand YTDEMPL.PERIOD between @FromPeriod and @ToPeriod \r\nand YTDEMPL.CYCLE in ('" + cycle.sCycle + "') \r\nand YTDEMPL.EMP_CODE >= @FromEmp \r\nand YTDEMPL.EMP_CODE <= @ToEmp \r\n";

            // Without a company code no company filter is added, so every company is included. The
            // matching @Company parameter is added under the same test further down.
            if (!string.IsNullOrEmpty(company.Code))
                strSQL = strSQL + "and EMPSERV.COMPANY=@Company \r\n";


            // Grouping by EMP_CODE and the group columns gives one row per employee and group
            // value. An employee whose EMPSERV group value differs between periods in the range
            // appears once per value, each row with its own partial sums.
            strSQL += "Group by EMP_CODE";

            if (NumOfGroup == 1)
                strSQL = strSQL + "," + GroupColumn1;
            if (NumOfGroup == 2)
                strSQL = strSQL + "," + GroupColumn1 + "," + GroupColumn2;

            // As in LoadByKey, every @ takes the connection's prefix.
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();    
            // periodlst and emplst are read as lower and upper bound pairs. A list with fewer than
            // two items throws ArgumentOutOfRangeException here, before any SQL runs.
            this.param.Add(dbconn.ParamSyntax + "FromPeriod", periodlst[0].Value);  
            this.param.Add(dbconn.ParamSyntax + "ToPeriod", periodlst[1].Value);   
            this.param.Add(dbconn.ParamSyntax + "FromEmp", emplst[0].Value);   
            this.param.Add(dbconn.ParamSyntax + "ToEmp", emplst[1].Value);   
            // Parameters are added only for placeholders the text contains, using the same
            // NumOfGroup and company tests that built it.
            if (NumOfGroup >= 1)
                this.param.Add(dbconn.ParamSyntax + "GroupBy1", reportUtil.GroupBy1);
            if (NumOfGroup == 2)
                this.param.Add(dbconn.ParamSyntax + "GroupBy2", reportUtil.GroupBy2);
            if (!string.IsNullOrEmpty(company.Code))
                this.param.Add(dbconn.ParamSyntax + "Company", company.Code);

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, this.param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }

                return dt;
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
        /// Returns one row per YTDEMPL and EMPSERV match in the period range, without summing, with
        /// EMP_NAME and NATIONAL_CODE taken from EMPLOYEE through a left outer join. The amounts go
        /// through RTRIM and so come back as text, while A.CYCLE is returned untrimmed.
        /// </summary>
        public DataTable GetPivotYTD(BO.Query query, List<BO.Period> periodlst, DbConnect dbconn)
        {
            string strTISQL = "select RTRIM(EMPLOYEE.NATIONAL_CODE) NATIONAL_CODE, RTRIM(B.EMP_NO) EMP_NO, RTRIM(EMPLOYEE.EMP_NAME) EMP_NAME, " +
                   "RTRIM(B.DIVISION) DIVISION, RTRIM(B.PERIOD) PERIOD, RTRIM(B.SECTION) SECTION, RTRIM(B.COMPANY) COMPANY, RTRIM(B.DEPARTMENT) DEPARTMENT, " +
                   "RTRIM(B.COST_CENTRE) COST_CENTRE, RTRIM(B.OCCUPATION) OCCUPATION, RTRIM(CPFOWWAGE) CPFOWWAGE, RTRIM(CPFAWWAGE) CPFAWWAGE, RTRIM(ACTUAL_AW_PAID) ACTUAL_AW_PAID, A.CYCLE " +
                   "from YTDEMPL A,EMPSERV B " +
                   "left outer join EMPLOYEE on B.EMP_NO=EMPLOYEE.EMP_NO where A.EMP_CODE = B.EMP_NO and A.PERIOD = B.PERIOD and A.PERIOD between @FromPeriod and @ToPeriod ";


            // WageQuery "Y" keeps only rows whose EMPLOYEE.EMP_NO is an empty string. "Q" drops
            // employees matched by the condition in query.WQuery, which is appended after
            // EMP_NO<>'' and so has to start with a connective such as AND. Any other value adds
            // neither filter.
            if (query.WageQuery == "Y")
            {
                strTISQL = strTISQL + " and EMPLOYEE.EMP_NO='' ";
            }
            if (query.WageQuery == "Q")
            {
                strTISQL = strTISQL + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") ";
            }

            // XQuery and UQuery are appended as given, in that order, so each has to be empty or
            // start with a connective. Any @ they contain is also rewritten by the Replace below.
            strTISQL = strTISQL + query.XQuery;
            strTISQL = strTISQL + query.UQuery;

            strTISQL = strTISQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();
            // Only the two period bounds are parameters: index 0 is the lower bound and index 1
            // the upper, and a list shorter than two throws.
            this.param.Add(dbconn.ParamSyntax + "FromPeriod", periodlst[0].Value);         
            this.param.Add(dbconn.ParamSyntax + "ToPeriod", periodlst[1].Value);

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(strTISQL, dbconn.dbTrans, dt, this.param);
              
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
            return dt;
        }

        /// <summary>
        /// Deletes the YTDEMPL rows matching obj's period, cycle and employee number, passing
        /// dbconn.dbTrans. obj.Period and obj.Cycle are passed as they are, whereas
        /// LoadByKey(YearToDate) passes .Value and .Code. The number of deleted rows is not
        /// reported.
        /// </summary>
        public void DeleteByCodePeriodCycle(BO.EmployeeQueryItem obj, DbConnect dbconn)
        {
            string strSQLCommand = "DELETE FROM YTDEMPL WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMP_CODE=@EMP_CODE";
            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();
            this.param.Add(dbconn.ParamSyntax + "PERIOD", obj.Period);          
            this.param.Add(dbconn.ParamSyntax + "CYCLE", obj.Cycle);          
            this.param.Add(dbconn.ParamSyntax + "EMP_CODE", obj.EmpNo);        

            try
            {
                dbconn.ExecuteNonQuery(strSQLCommand, dbconn.dbTrans, this.param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
        /// Lists ID, employee code, name and department for one period and cycle across every
        /// company with a non-empty COMPANY_CODE, ordered by EMP_CODE. An employee is kept only if
        /// LAST_PAYMENT_DATE is on or after obj.Period.FirstDateOfYear, is NULL, or equals the
        /// fixed date written in the text. LOCK is 0 when IS_LOCK is NULL or empty and IS_LOCK
        /// otherwise.
        /// </summary>
        public DataTable LoadEmployeeWithLockIndicatorAllCompany(BO.EmployeeSearchParam obj, DbConnect dbconn)
        {
            // hide inactive - EMP_NO<>'' 
            string strSQLCommand = "SELECT YTDEMPL.ID,EMP_CODE,EMP_NAME,DEPARTMENT_CODE, " +
                                "CASE WHEN ISNULL(IS_LOCK,'') = '' THEN 0 ELSE IS_LOCK END LOCK FROM YTDEMPL,EMPLOYEE " +
                                "WHERE EMP_CODE = EMP_NO AND PERIOD = @PERIOD AND CYCLE =@CYCLE \r\n AND EMP_NO<>'' AND COMPANY_CODE<> '' \r\n" +
                                //Filter last payment date
                                 " AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE \r\n" +
                                 " OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900') \r\n"+
                                " AND EMP_NO <>''" + obj.XQuery + obj.UQuery + " ORDER BY EMP_CODE";

            // The Replace also reaches any @ in obj.XQuery and obj.UQuery, which are appended
            // before it.
            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();
            this.param.Add(dbconn.ParamSyntax + "PERIOD", obj.Period.Value);

            // The cycle comes from the period object's sCycle, not from a separate argument.
            this.param.Add(dbconn.ParamSyntax + "CYCLE", obj.Period.sCycle);
           

            this.param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.Period.FirstDateOfYear);
            
            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(strSQLCommand, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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

            return dt;
        }

         /// <summary>
         /// Same listing for the single company in obj.CompanyCode, with one difference in the LOCK
         /// column: a NULL IS_LOCK becomes an empty string here but 0 in
         /// LoadEmployeeWithLockIndicatorAllCompany, so the two results differ for such rows.
         /// </summary>
         public DataTable LoadEmployeeWithLockIndicatorByCompany(BO.EmployeeSearchParam obj, DbConnect dbconn)
        {

            string strSQLCommand = "SELECT YTDEMPL.ID, EMP_CODE,EMP_NAME,DEPARTMENT_CODE, ISNULL(IS_LOCK,'')LOCK FROM YTDEMPL,EMPLOYEE " +
                                "WHERE EMP_CODE = EMP_NO AND PERIOD = @PERIOD AND CYCLE =@CYCLE \r\n AND EMP_NO<>'' AND COMPANY_CODE=@COMPANYCODE \r\n" +
                                //Filter last payment date
                                 " AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE \r\n" +
                                 " OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900') \r\n"+
                                " AND EMP_NO <>''" + obj.XQuery + obj.UQuery + " ORDER BY EMP_CODE";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();
            this.param.Add(dbconn.ParamSyntax + "PERIOD", obj.Period.Value);

            this.param.Add(dbconn.ParamSyntax + "CYCLE", obj.Period.sCycle);
            this.param.Add(dbconn.ParamSyntax + "COMPANYCODE", obj.CompanyCode);

            this.param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.Period.FirstDateOfYear);

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(strSQLCommand, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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

            return dt;
        }


        /// <summary>
        /// Sets IS_LOCK for the one YTDEMPL row with this ID, passing the bool as the parameter
        /// value. An ID with no row changes nothing and is not reported.
        /// </summary>
        public void UpdateIsLock(int ID, bool IsLock, DbConnect dbconn)
        {
            string strSQLCommand = "UPDATE YTDEMPL \r\n " +
            "SET [IS_LOCK] = @IS_LOCK \r\n" +
                "   WHERE  [ID] = @ID ";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();

            param.Add(dbconn.ParamSyntax + "IS_LOCK", IsLock);
            param.Add(dbconn.ParamSyntax + "ID", ID);
         
            try
            {
                dbconn.ExecuteNonQuery(strSQLCommand, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
         /// Sets IS_LOCK for many rows at once from a comma-separated ID list. Each piece is
         /// trimmed and kept only if int.TryParse accepts it, then written back in canonical form,
         /// so " 007, -2,abc,3.5" yields the list 7,-2, with the letters and the decimal dropped. A
         /// null ID is treated as an empty string.
         /// </summary>
         public void UpdateIsLockAllEmpNo(string ID, bool IsLock, DbConnect dbconn)
         {
             List<string> idList = new List<string>();
             foreach (string part in (ID ?? "").Split(','))
             {
                 int idValue;
                 if (int.TryParse(part.Trim(), out idValue))
                     idList.Add(idValue.ToString());
             }

             // The IN list is built from the parsed integers only; if no piece parses, the
             // brackets are left empty.
             string strSQLCommand = "UPDATE YTDEMPL \r\n " +
             "SET [IS_LOCK] = @IS_LOCK \r\n" +
                 "   WHERE  [ID] IN (" + string.Join(",", idList.ToArray()) + ") ";

             strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

             param = new Dictionary<string, object>();

             param.Add(dbconn.ParamSyntax + "IS_LOCK", IsLock);
             param.Add(dbconn.ParamSyntax + "ID", ID);
             
             try
             {
                 dbconn.ExecuteNonQuery(strSQLCommand, dbconn.dbTrans, param);
                 if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                 {
                     throw (new Exception(dbconn.ErrMsg.Trim()));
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
         /// Returns the YTDEMPL IDs for one period whose employee has the given COMPANY_CODE. There
         /// is no cycle filter, so every cycle is included, and the rows come in no defined order.
         /// </summary>
         public DataTable GetIdByCompanyAndPeriod(string Period, string CompanyCode, DbConnect dbconn)
         {
             string strSQLCommand = "SELECT YTDEMPL.ID FROM YTDEMPL,EMPLOYEE \r\n" +
                 " WHERE EMP_CODE = EMP_NO \r\n" +
                 " AND PERIOD =@PERIOD \r\n" +
                 " AND COMPANY_CODE = @COMPANY_CODE ";

             strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

             this.param = new Dictionary<string, object>();
             this.param.Add(dbconn.ParamSyntax + "PERIOD", Period);
             this.param.Add(dbconn.ParamSyntax + "COMPANY_CODE", CompanyCode);
            
             DataTable dt = new DataTable();

             try
             {
                 dbconn.FillTable(strSQLCommand, dbconn.dbTrans, dt, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                     throw (new Exception(dbconn.ErrMsg.Trim()));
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
             return dt;
         }   


        #region YTD Updation
        public DataTable CheckProcessRecord(string EmpNo, string Period, string CustomizeCompany, DbConnect dbconn)
        {
            string strSQLCommand = string.Empty;

            if (CustomizeCompany == "CBM")            
                strSQLCommand = "SELECT DISTINCT TOP 1 PERIOD FROM P_HTRX WHERE EMPCODE=@EMPCODE AND PERIOD >=@PERIOD ORDER BY PERIOD DESC";                      
            else
                strSQLCommand = "SELECT DISTINCT TOP 1 PERIOD FROM YTDEMPL WHERE EMP_CODE=@EMPCODE AND PERIOD >=@PERIOD ORDER BY PERIOD DESC";
            
            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();
            this.param.Add(dbconn.ParamSyntax + "EMPCODE", EmpNo);
            this.param.Add(dbconn.ParamSyntax + "PERIOD", Period);

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(strSQLCommand, dbconn.dbTrans, dt, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
            return dt;
        }

        /// <summary>
        /// returns >= period
        /// </summary>
        /// <param name="EmpNo"></param>
        /// <param name="Period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadByKeyOverPeriodDataTable(string EmpNo, string Period, DbConnect dbconn)
        {           
            // Returns the rows in a new table instead of loading them into dataSet, so unlike
            // LoadByKeyOverPeriod it leaves currentRow alone, and it passes dbconn.dbTrans. There
            // is no ORDER BY, so row order is up to the database.
            string strSQLCommand = "SELECT * FROM YTDEMPL WHERE EMP_CODE = @EMP_CODE AND PERIOD >= @PERIOD";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();
            this.param.Add(dbconn.ParamSyntax + "EMP_CODE", EmpNo);  
            this.param.Add(dbconn.ParamSyntax + "PERIOD", Period);

            DataTable dt = new DataTable();
            
            try
            {
                dbconn.FillTable(strSQLCommand, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
            return dt;
        }

        public DataTable LoadYtdByPeriodAndCycle(string EmpNo,string FromPeriod, string ToPeriod, string Cycle, DbConnect dbconn)
        {
            // BETWEEN includes both FromPeriod and ToPeriod, and only the one given cycle is
            // matched, unlike LoadByKeyOverPeriodDataTable, which returns every cycle.
            string strSQLCommand = "SELECT * FROM YTDEMPL WHERE EMP_CODE = @EMP_CODE AND " +
                "PERIOD BETWEEN @FROMPERIOD AND  @TOPERIOD AND CYCLE=@CYCLE";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();
            this.param.Add(dbconn.ParamSyntax + "EMP_CODE", EmpNo);

            this.param.Add(dbconn.ParamSyntax + "FROMPERIOD", FromPeriod);
            this.param.Add(dbconn.ParamSyntax + "TOPERIOD", ToPeriod);
            this.param.Add(dbconn.ParamSyntax + "CYCLE", Cycle);

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(strSQLCommand, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
            return dt;
        }


        /// <summary>
        /// Overwrites CPFOWWAGE, CPFAWWAGE and ACTUAL_AW_PAID of one row by ID in a single
        /// statement, passing them as decimals. ORI_OWWAGE, ORI_AWWAGE, EMPLOYEECPF, EMPLOYERCPF
        /// and the other columns are left untouched.
        /// </summary>
        public void UpdateYtdByID(int ID, decimal OW,decimal AW,decimal ACT,DbConnect dbconn)
        {
            string strSQLCommand = "UPDATE YTDEMPL \r\n " +
            "SET [CPFOWWAGE] = @CPFOWWAGE,CPFAWWAGE=@CPFAWWAGE,ACTUAL_AW_PAID=@ACTUAL_AW_PAID \r\n" +
                "   WHERE  [ID] = @ID ";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();

            param.Add(dbconn.ParamSyntax + "CPFOWWAGE", OW);
            param.Add(dbconn.ParamSyntax + "CPFAWWAGE", AW);
            param.Add(dbconn.ParamSyntax + "ACTUAL_AW_PAID", ACT);          
            param.Add(dbconn.ParamSyntax + "ID", ID);

            try
            {
                dbconn.ExecuteNonQuery(strSQLCommand, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
        #endregion

        #region add on 1 Dec 2012 for Download Ytdempl
        /// <summary>
        /// FromPeriod inclusive, ToPeriod exclusive
        /// </summary>
        /// <param name="EmpNo"></param>
        /// <param name="FromPeriod"></param>
        /// <param name="ToPeriod"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadByKeyOverPeriodBetweenDataTable(string EmpNo, string FromPeriod, string ToPeriod, DbConnect dbconn)
        {
            // Because ToPeriod is excluded, calls for (A, B) and then (B, C) cover each period
            // from A up to C once, with B returned only by the second call.
            string strSQLCommand = "SELECT * FROM YTDEMPL WHERE EMP_CODE = @EMP_CODE AND PERIOD >= @PERIOD1 AND PERIOD < @PERIOD2";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>();
            this.param.Add(dbconn.ParamSyntax + "EMP_CODE", EmpNo);
            this.param.Add(dbconn.ParamSyntax + "PERIOD1", FromPeriod);
            this.param.Add(dbconn.ParamSyntax + "PERIOD2", ToPeriod);

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(strSQLCommand, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
            return dt;
        }
		
		
		/// <summary>
		/// Writes EE into EMPLOYEECPF and ER into EMPLOYERCPF on every row matching employee,
		/// period and cycle, the same key LoadByKey uses. The values go in as doubles, and the
		/// method does not check how many rows changed.
		/// </summary>
		public void UpdateCPF(string EmpCode, string Period, string Cycle, double EE, double ER, DbConnect dbconn)
        {
            string strSQLCommand = "UPDATE YTDEMPL \r\n " +
             "SET EMPLOYEECPF= @EMPLOYEECPF,EMPLOYERCPF=@EMPLOYERCPF \r\n" +
                 "   WHERE  [EMP_CODE] = @EMP_CODE AND PERIOD=@PERIOD AND CYCLE=@CYCLE ";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();

            param.Add(dbconn.ParamSyntax + "EMPLOYEECPF", EE);
            param.Add(dbconn.ParamSyntax + "EMPLOYERCPF", ER);
            param.Add(dbconn.ParamSyntax + "EMP_CODE", EmpCode);

            param.Add(dbconn.ParamSyntax + "PERIOD", Period);
            param.Add(dbconn.ParamSyntax + "CYCLE", Cycle);

            try
            {
                dbconn.ExecuteNonQuery(strSQLCommand, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
        #endregion

    }

}
