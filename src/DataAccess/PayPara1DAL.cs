/*
 * Stores and reads payroll parameter rows in the PAYPARA1 table, each row addressed by its
 * PROFILECODE, for the payroll business objects. Every method takes the same route: it writes SQL
 * with @ placeholders, swaps each @ for the connection's ParamSyntax, loads the param field with
 * keys that carry the same prefix, runs the statement through DbConnect inside its current
 * dbTrans, and raises an exception when dbconn.ErrMsg comes back non-blank. Insert and Update
 * choose extra columns by country and by the CHEERS customisation. The other Update methods each
 * write their own narrower group of columns to an existing row. Readers return DataTables or
 * single values, and several of them join through Companies_Countries and EMPLOYEE to find the
 * profile that applies to a company or an employee.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data.SqlClient;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Keeps no connection or transaction of its own: each method uses the DbConnect it is handed,
    /// so several calls can share one transaction that the caller opens and commits. The only state
    /// kept between calls is the param field.
    /// </summary>
    public class PayPara1DAL
    {
        /// <summary>
        /// Parameter map for the statement being built. Each method assigns a fresh dictionary
        /// before adding entries, so no value carries over from an earlier call. Because it is a
        /// field rather than a local, calls on one instance must not run at the same time. Most
        /// methods set it to null in finally. GetPayparaCountByProfileCode, both
        /// LoadAllProfileByProfileCode overloads and LoadCustomizeAllowanceByProfileAndYear leave
        /// their map in place until the next call replaces it.
        /// </summary>
        private Dictionary<string, object> param;
        /// <summary>
        /// Public name of the table for other code. The SQL strings in this class spell PAYPARA1
        /// inline instead of using this constant, so a change to the table name has to be made in
        /// both places.
        /// </summary>
        public const string tablename = "PAYPARA1";

        /// <summary>
        /// Nothing to set up here; param is assigned by each method when it runs.
        /// </summary>
        public PayPara1DAL()
        {
        }

        /// <summary>
        /// 往数据表中插入一行记录
        /// </summary>
        /// <param name="systemsetting">插入参数实体</param>
        /// <param name="dbconn">数据库连接对象</param>
        /// <param name="CustomizeCompany">定制公司</param>
        /// <returns>始终返回0</returns>
        public int Insert(SystemSetting systemsetting, DbConnect dbconn, string CustomizeCompany = null)
        {
            int ProfileID = 0;
            // The column list and the VALUES list are each built from the same four conditions, in
            // the same order, so the Nth column always lines up with the Nth placeholder. With no
            // country match and no customisation there are 61 columns; INDONESIA adds 10, MALAYSIA
            // 7, SINGAPORE 1 and CHEERS 3. A Malaysian profile for CHEERS therefore gets 61 + 7 +
            // 3 = 71 columns and placeholders. The comparisons are exact and case-sensitive, so a
            // Country of "Malaysia" gets no Malaysian columns. Adding a column means editing both
            // lists, the matching param.Add and, if the column is conditional, its if block.
            string SQLCmd = @" INSERT INTO PAYPARA1 
 ([PROFILECODE],[PROFILEDESC],[G_DATEFORMAT],[PROBATION_PRD],[LINK_LEAVE],[LINK_CLAIM],[PAY_MESSAGE1],[PAY_MESSAGE2], 
 [ANNUALCODE],[CODE7],[IS_MALAYSIA_PAYROLL],[CP38_CODE],[RETIRE_AGE],[CODE2],[LOCAL_CURR_CODE], 
 [AUTO_ALLW],[AUTO_CONFIRMATION],[DEDUCT_MID_CPF],[CODE10],[CODE4],[CODE16],[ADDFUND],[ISINCPREFIXS], 
 [IS_HIRE_TRMT_PRORATE],[ENABLE_SC_INJECT],[ENABLE_CFUND],[DEFAULT_BFACTOR],[HIRE_TERMINATE_PRORATE],[HIRE_TRMT_FLATDAY],[OEA_IRA],  
 [MVC],[NVCCAP],[NVCROUND],[DEF_MVCP],[CODE9],[MSOMAX],[MSOADDMAX],  
 [HIRED_AGE],[HRS_WRK_PERYR],[DAYRATE_FMLR_CODE],[NPLRATE_FMLR_CODE],[PREMIUM],[OTRATE_FMLR_CODE],[CODE6],  
 [OT_CEILING_BASIC],[OT_CEILING_MIN],[OT_CEILING_MAX],[CODE5],[SHF_AVG_MTH],[CODE12],[CODE15],  
 [ON_NPL],[ON_NPLHOUR],[ON_ABSENT],[ON_SHF],[ON_RESTDAY],[ON_OT],[RESTDAY_FUND],[CODE8],[CODE20],[CODE19]" + (systemsetting.Query.Country == "INDONESIA" ? ",DEDUCT_MID_JST,JAMSOS_EE,JAMSOS_ER,JAMSOS_IT, CUST_INCO_JST,CUST_JOB_TITLE,CUST_JKK_JHT_JKM,CUST_NO_JAMSOSEE,CUST_TAX_ADJ,CUST_PRORATE_TAX" : "") +
 (systemsetting.Query.Country == "MALAYSIA" ? ",DEDUCT_MID_SOCSO,EPF_NO_ROUND,IS_COMP_EOFVOL,VOL_ROUND_METHOD, NO_MTH_SALARY,AUDIT,USER_DEFINE_DAY" : "") +
 (systemsetting.Query.Country == "SINGAPORE" ? ",[AUTO_BAOT]" : "") +
 (CustomizeCompany == "CHEERS" ? ",[PUBLIC_HOLIDAY],[DIS_CAPP],[DIS_REIMBUST]" : "") + @"
 )
 Values(
 @PROFILECODE,@PROFILEDESC,@G_DATEFORMAT,@PROBATION_PRD,@LINK_LEAVE,@LINK_CLAIM,@PAY_MESSAGE1,@PAY_MESSAGE2,
 @ANNUALCODE,@CODE7,@IS_MALAYSIA_PAYROLL,@CP38_CODE,@RETIRE_AGE,@CODE2,@LOCAL_CURR_CODE,
 @AUTO_ALLW,@AUTO_CONFIRMATION,@DEDUCT_MID_CPF,@CODE10,@CODE4,@CODE16,@ADDFUND,@ISINCPREFIXS, 
 @IS_HIRE_TRMT_PRORATE,@ENABLE_SC_INJECT,@ENABLE_CFUND,@DEFAULT_BFACTOR,@HIRE_TERMINATE_PRORATE,@HIRE_TRMT_FLATDAY,@OEA_IRA, 
 @MVC,@NVCCAP,@NVCROUND,@DEF_MVCP,@CODE9,@MSOMAX,@MSOADDMAX, 
 @HIRED_AGE,@HRS_WRK_PERYR,@DAYRATE_FMLR_CODE,@NPLRATE_FMLR_CODE,@PREMIUM,@OTRATE_FMLR_CODE,@CODE6,
 @OT_CEILING_BASIC,@OT_CEILING_MIN,@OT_CEILING_MAX,@CODE5,@SHF_AVG_MTH,@CODE12,@CODE15, 
 @ON_NPL,@ON_NPLHOUR,@ON_ABSENT,@ON_SHF,@ON_RESTDAY,@ON_OT,@RESTDAY_FUND,@CODE8,@CODE20,@CODE19" + (systemsetting.Query.Country == "INDONESIA" ? ",@DEDUCT_MID_JST,@JAMSOS_EE,@JAMSOS_ER,@JAMSOS_IT, @CUST_INCO_JST,@CUST_JOB_TITLE,@CUST_JKK_JHT_JKM,@CUST_NO_JAMSOSEE,@CUST_TAX_ADJ,@CUST_PRORATE_TAX" : "") +
 (systemsetting.Query.Country == "MALAYSIA" ? ",@DEDUCT_MID_SOCSO,@EPF_NO_ROUND,@IS_COMP_EOFVOL,@VOL_ROUND_METHOD, @NO_MTH_SALARY,@AUDIT,@USER_DEFINE_DAY" : "") +
 (systemsetting.Query.Country == "SINGAPORE" ? ",@AUTO_BAOT" : "") +
 (CustomizeCompany == "CHEERS" ? ",@PUBLIC_HOLIDAY,@DIS_CAPP,@DIS_REIMBUST" : "") + @"
 )";
            // Every @ in the statement is replaced, not only the ones that start placeholders, so
            // the SQL text must contain no other @ characters. The dictionary keys below carry the
            // same ParamSyntax prefix, which keeps each key equal to its placeholder whatever
            // prefix the connection uses. For instance, a ParamSyntax of ":" turns @PROFILECODE
            // into :PROFILECODE and the key into ":PROFILECODE".
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            // Dictionary.Add throws ArgumentException on a repeated key, so each parameter name
            // may be added only once per statement. The country and CHEERS blocks below never
            // reuse a name from the base entries.
            param = new Dictionary<string, object>();
            // PROFILECODE and PROFILEDESC come from the nested Profile, so systemsetting.Profile
            // must be set. The code is also the key that every other method in this class filters
            // on.
            param.Add(dbconn.ParamSyntax + "PROFILECODE", systemsetting.Profile.Code);
            param.Add(dbconn.ParamSyntax + "PROFILEDESC", systemsetting.Profile.Name);
            // G_DATEFORMAT is the column that LoadGDateFormatbyYear later copies back into a
            // SystemSetting.
            param.Add(dbconn.ParamSyntax + "G_DATEFORMAT", systemsetting.dateformat);
            param.Add(dbconn.ParamSyntax + "PROBATION_PRD", systemsetting.probationperiod);
            param.Add(dbconn.ParamSyntax + "LINK_LEAVE", systemsetting.linkleave);
            param.Add(dbconn.ParamSyntax + "LINK_CLAIM", systemsetting.linkclaim);
            // The two pay messages are also returned on their own by GetGlobalMessage, but only
            // for the DEFAULT profile.
            param.Add(dbconn.ParamSyntax + "PAY_MESSAGE1", systemsetting.message1);
            param.Add(dbconn.ParamSyntax + "PAY_MESSAGE2", systemsetting.message2);
            param.Add(dbconn.ParamSyntax + "ANNUALCODE", systemsetting.enchashmentcode);
            param.Add(dbconn.ParamSyntax + "CODE7", systemsetting.roundingformula);
            // On several lines here the column and property names do not correspond, such as
            // IS_MALAYSIA_PAYROLL taking cpfmaxformula and CP38_CODE taking nspcode. The pairing
            // written here is what gets stored, and Update repeats the same pairing. LoadCP38_CODE
            // reads CP38_CODE back, so any change must be made in all of these places together.
            param.Add(dbconn.ParamSyntax + "IS_MALAYSIA_PAYROLL", systemsetting.cpfmaxformula);
            param.Add(dbconn.ParamSyntax + "CP38_CODE", systemsetting.nspcode);
            param.Add(dbconn.ParamSyntax + "RETIRE_AGE", systemsetting.retiredage);
            param.Add(dbconn.ParamSyntax + "CODE2", systemsetting.code2);
            param.Add(dbconn.ParamSyntax + "LOCAL_CURR_CODE", systemsetting.localcurrency.Value);
            param.Add(dbconn.ParamSyntax + "AUTO_ALLW", systemsetting.autoallow);
            // Boolean settings are stored as the one-letter strings "T" or "F" rather than as bit
            // values, so readers of these columns must compare against those letters.
            param.Add(dbconn.ParamSyntax + "AUTO_CONFIRMATION", systemsetting.confirmatonduenotice ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "DEDUCT_MID_CPF", systemsetting.midmonthpaysubecttocpf ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "CODE10", systemsetting.enchashresignstaff);
            // CODE16 is the value GetUserDefinedDays later returns for an employee's profile.
            param.Add(dbconn.ParamSyntax + "CODE16", systemsetting.Code16);
            param.Add(dbconn.ParamSyntax + "CODE4", systemsetting.autodetectfwllevyifnplabsent ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "ADDFUND", systemsetting.additionalcom ? "T" : "F");
            // This flag is stored the other way round from its neighbours and not as T/F: a true
            // midmonthcpffactor writes an empty string and a false one writes "1". Update uses the
            // same mapping, so the two stay consistent.
            param.Add(dbconn.ParamSyntax + "ISINCPREFIXS", systemsetting.midmonthcpffactor ? "" : "1");
            // IS_HIRE_TRMT_PRORATE and HIRE_TERMINATE_PRORATE, bound a few lines below, are read
            // back together by GetSystemParameterByEmpNoAndCountry.
            param.Add(dbconn.ParamSyntax + "IS_HIRE_TRMT_PRORATE", systemsetting.proratenewhired ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "ENABLE_SC_INJECT", systemsetting.enablescriptinject ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "ENABLE_CFUND", systemsetting.paysubcomfund ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "DEFAULT_BFACTOR", systemsetting.bonusfactor);
            param.Add(dbconn.ParamSyntax + "HIRE_TERMINATE_PRORATE", systemsetting.formula.Value);
            param.Add(dbconn.ParamSyntax + "HIRE_TRMT_FLATDAY", systemsetting.method);
            param.Add(dbconn.ParamSyntax + "OEA_IRA", systemsetting.mosscheme);
            // MVC, NVCCAP, NVCROUND, DEF_MVCP and CODE9 take mvcscheme, mvcmax, mvc, defmvc and
            // mvcmethod. LoadMVCParamByCountryAndCompany reads these five columns back by column
            // name, so callers see NVCCAP where this class wrote mvcmax.
            param.Add(dbconn.ParamSyntax + "MVC", systemsetting.mvcscheme);
            param.Add(dbconn.ParamSyntax + "NVCCAP", systemsetting.mvcmax);
            param.Add(dbconn.ParamSyntax + "NVCROUND", systemsetting.mvc);
            param.Add(dbconn.ParamSyntax + "DEF_MVCP", systemsetting.defmvc);
            param.Add(dbconn.ParamSyntax + "CODE9", systemsetting.mvcmethod);
            param.Add(dbconn.ParamSyntax + "MSOMAX", Convert.ToDouble(systemsetting.msomax));
            param.Add(dbconn.ParamSyntax + "MSOADDMAX", Convert.ToDouble(systemsetting.msoaddmax));
            param.Add(dbconn.ParamSyntax + "HIRED_AGE", systemsetting.hiredage);
            // The group from HRS_WRK_PERYR through ON_OT is written here only when the row is
            // created. Afterwards UpdateCompanyMiscSetup changes these columns; Update does not
            // touch them.
            param.Add(dbconn.ParamSyntax + "HRS_WRK_PERYR", systemsetting.hourworkperyear);
            param.Add(dbconn.ParamSyntax + "DAYRATE_FMLR_CODE", systemsetting.dayratefmlrcode);
            param.Add(dbconn.ParamSyntax + "NPLRATE_FMLR_CODE", systemsetting.nplratefmlrcode);
            param.Add(dbconn.ParamSyntax + "PREMIUM", systemsetting.premium);
            param.Add(dbconn.ParamSyntax + "OTRATE_FMLR_CODE", systemsetting.otratefmlcord);
            param.Add(dbconn.ParamSyntax + "CODE6", systemsetting.code6);
            param.Add(dbconn.ParamSyntax + "OT_CEILING_BASIC", systemsetting.otceilingbasic);
            param.Add(dbconn.ParamSyntax + "OT_CEILING_MIN", systemsetting.otceilingmin);
            param.Add(dbconn.ParamSyntax + "OT_CEILING_MAX", systemsetting.otceilingmax);
            param.Add(dbconn.ParamSyntax + "CODE5", systemsetting.code5);
            param.Add(dbconn.ParamSyntax + "SHF_AVG_MTH", systemsetting.shfavgmonth);
            param.Add(dbconn.ParamSyntax + "CODE12", systemsetting.code12);
            param.Add(dbconn.ParamSyntax + "CODE15", systemsetting.code15);
            param.Add(dbconn.ParamSyntax + "ON_NPL", systemsetting.onnpl);
            param.Add(dbconn.ParamSyntax + "ON_NPLHOUR", systemsetting.onnplhour);
            param.Add(dbconn.ParamSyntax + "ON_ABSENT", systemsetting.onabsent);
            param.Add(dbconn.ParamSyntax + "ON_SHF", systemsetting.onsfh);
            param.Add(dbconn.ParamSyntax + "ON_RESTDAY", systemsetting.onrestday);
            param.Add(dbconn.ParamSyntax + "ON_OT", systemsetting.onot);
            // RESTDAY_FUND is taken from the profile's nested PayparaRestDay, so that object must
            // be present at insert time. The other rest-day columns (RESTDAY_TAX, RESTDAY_OT,
            // RESTDAY_NPL and IS_PREMIUM_GRP) are not set here; UpdateRestDay writes them later.
            param.Add(dbconn.ParamSyntax + "RESTDAY_FUND", systemsetting.Profile.PayparaRestDay.restdayfund);
            param.Add(dbconn.ParamSyntax + "CODE8", systemsetting.CODE8);
            param.Add(dbconn.ParamSyntax + "CODE20", systemsetting.CODE20);
            // AUTO_BAOT is added whatever the country, although its placeholder appears in the
            // statement only for SINGAPORE. For other countries the dictionary carries this one
            // entry with no matching placeholder, which gives 62 base entries against 61 base
            // placeholders.
            param.Add(dbconn.ParamSyntax + "AUTO_BAOT", systemsetting.AutoBoat);
            // CODE19 is filled from MidMonthSubjectToSDF, while CODE8 and CODE20 come from
            // properties of the same name.
            param.Add(dbconn.ParamSyntax + "CODE19", systemsetting.MidMonthSubjectToSDF);

            // Each block here must list exactly the names that the matching SQL fragment above
            // introduced, since both depend on the same test. Country can equal only one of the
            // three strings, so at most one country block runs.
            if (systemsetting.Query.Country == "INDONESIA")
            {
                param.Add(dbconn.ParamSyntax + "DEDUCT_MID_JST", systemsetting.MidMonthPaySubjectToJST);
                param.Add(dbconn.ParamSyntax + "JAMSOS_EE", systemsetting.Jamsos_EE);
                param.Add(dbconn.ParamSyntax + "JAMSOS_ER", systemsetting.Jamsos_ER);
                param.Add(dbconn.ParamSyntax + "JAMSOS_IT", systemsetting.Jamsos_IT);
                param.Add(dbconn.ParamSyntax + "CUST_INCO_JST", systemsetting.CUST_INCO_JST);
                param.Add(dbconn.ParamSyntax + "CUST_JOB_TITLE", systemsetting.CUST_JOB_TITLE);
                param.Add(dbconn.ParamSyntax + "CUST_JKK_JHT_JKM", systemsetting.CUST_JKK_JHT_JKM);
                param.Add(dbconn.ParamSyntax + "CUST_NO_JAMSOSEE", systemsetting.CUST_NO_JAMSOSEE);
                param.Add(dbconn.ParamSyntax + "CUST_TAX_ADJ", systemsetting.CUST_TAX_ADJ);
                param.Add(dbconn.ParamSyntax + "CUST_PRORATE_TAX", systemsetting.CUST_PRORATE_TAX);
            }
            if (systemsetting.Query.Country == "MALAYSIA")
            {
                param.Add(dbconn.ParamSyntax + "DEDUCT_MID_SOCSO", systemsetting.DeductMidSocso);
                param.Add(dbconn.ParamSyntax + "EPF_NO_ROUND", systemsetting.EpfNoRound);
                param.Add(dbconn.ParamSyntax + "IS_COMP_EOFVOL", systemsetting.IsCompEofVol);
                param.Add(dbconn.ParamSyntax + "VOL_ROUND_METHOD", systemsetting.VolRoundMethod);
                param.Add(dbconn.ParamSyntax + "NO_MTH_SALARY", systemsetting.AnnualSalaryMonth);
                param.Add(dbconn.ParamSyntax + "AUDIT", systemsetting.AutoAdjustment);
                param.Add(dbconn.ParamSyntax + "USER_DEFINE_DAY", systemsetting.UserDefineDay);
            }
            // This test is independent of the country, so the CHEERS columns can be added on top
            // of any country's set. With the default null for CustomizeCompany the test is false,
            // and these three columns stay out of the statement.
            if (CustomizeCompany == "CHEERS")
            {
                param.Add(dbconn.ParamSyntax + "PUBLIC_HOLIDAY", systemsetting.PublicHodiay);
                param.Add(dbconn.ParamSyntax + "DIS_CAPP", systemsetting.DiscountCapping);
                param.Add(dbconn.ParamSyntax + "DIS_REIMBUST", systemsetting.DiscountReimbustment);
            }
            try
            {
                // The insert runs on dbconn.dbTrans, so the row becomes permanent only when the
                // caller commits that transaction, and a rollback undoes it.
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                // DbConnect reports a database failure through ErrMsg rather than by throwing, so
                // the message is checked after the call and turned into an exception. Without this
                // check a failed insert would return normally.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return ProfileID;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                // Dropping the map after the statement means the bound values are no longer
                // reachable through the instance once the call ends, whether it succeeded or
                // threw.
                param = null;
            }
        }

        /// <summary>
        /// 将SystemSetting实体更新到系统中
        /// </summary>
        /// <param name="systemsetting">SystemSetting实体</param>
        /// <param name="dbconn">数据库连接对象</param>
        /// <param name="CustomizeCompany">定制公司</param>
        public void Update(SystemSetting systemsetting, DbConnect dbconn, string CustomizeCompany = null)
        {
            // Updates the row found by PROFILECODE, so the code itself can never be changed here.
            // The statement leaves out AUTO_ALLW, RESTDAY_FUND and the group from HRS_WRK_PERYR
            // through ON_OT that Insert writes; those keep their stored values unless
            // UpdateCompanyMiscSetup or UpdateRestDay changes them. The country and CHEERS
            // fragments use the same tests as Insert and add a single space when a test fails. If
            // no row has the code, nothing changes and nothing in this method reports it.
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [PROFILEDESC] = @PROFILEDESC,
        [G_DATEFORMAT] = @G_DATEFORMAT,
        [PROBATION_PRD] = @PROBATION_PRD,
        [LINK_LEAVE] = @LINK_LEAVE,
        [LINK_CLAIM] = @LINK_CLAIM,
        [PAY_MESSAGE1] = @PAY_MESSAGE1,
        [PAY_MESSAGE2] = @PAY_MESSAGE2,
        [ANNUALCODE] = @ANNUALCODE,
        [CODE7] = @CODE7,
        [IS_MALAYSIA_PAYROLL] = @IS_MALAYSIA_PAYROLL,
        [CP38_CODE] = @CP38_CODE,
        [RETIRE_AGE] = @RETIRE_AGE,
        [CODE2] = @CODE2,
        [LOCAL_CURR_CODE] = @LOCAL_CURR_CODE,
        [AUTO_CONFIRMATION] = @AUTO_CONFIRMATION,
        [DEDUCT_MID_CPF] = @DEDUCT_MID_CPF,
        [CODE10] = @CODE10,
        [CODE4] = @CODE4,
        [CODE16] = @CODE16,
        [ADDFUND] = @ADDFUND,
        [ISINCPREFIXS] = @ISINCPREFIXS,
        [IS_HIRE_TRMT_PRORATE] = @IS_HIRE_TRMT_PRORATE,
        [ENABLE_SC_INJECT] = @ENABLE_SC_INJECT,
        [ENABLE_CFUND] = @ENABLE_CFUND,
        [DEFAULT_BFACTOR] = @DEFAULT_BFACTOR,
        [HIRE_TERMINATE_PRORATE] = @HIRE_TERMINATE_PRORATE,
        [HIRE_TRMT_FLATDAY] = @HIRE_TRMT_FLATDAY,
        [OEA_IRA] = @OEA_IRA,
        [MVC] = @MVC,
        [NVCCAP] = @NVCCAP,
        [NVCROUND] = @NVCROUND,
        [DEF_MVCP] = @DEF_MVCP,
        [CODE9] = @CODE9,
        [MSOMAX] = @MSOMAX,
        [MSOADDMAX] = @MSOADDMAX,
        [HIRED_AGE] = @HIRED_AGE,
        [CODE8] = @CODE8, 
        [CODE20] = @CODE20, 
        [CODE19]=@CODE19 " + (systemsetting.Query.Country == "INDONESIA" ? ",DEDUCT_MID_JST=@DEDUCT_MID_JST,JAMSOS_EE=@JAMSOS_EE,JAMSOS_ER=@JAMSOS_ER, JAMSOS_IT=@JAMSOS_IT,CUST_INCO_JST=@CUST_INCO_JST,CUST_JOB_TITLE=@CUST_JOB_TITLE,CUST_JKK_JHT_JKM=@CUST_JKK_JHT_JKM, CUST_NO_JAMSOSEE=@CUST_NO_JAMSOSEE,CUST_TAX_ADJ=@CUST_TAX_ADJ,CUST_PRORATE_TAX=@CUST_PRORATE_TAX" : " ") +
 (systemsetting.Query.Country == "MALAYSIA" ? ",DEDUCT_MID_SOCSO=@DEDUCT_MID_SOCSO,EPF_NO_ROUND=@EPF_NO_ROUND, IS_COMP_EOFVOL=@IS_COMP_EOFVOL,VOL_ROUND_METHOD=@VOL_ROUND_METHOD, NO_MTH_SALARY=@NO_MTH_SALARY,AUDIT=@AUDIT,USER_DEFINE_DAY=@USER_DEFINE_DAY" : " ") +
 (systemsetting.Query.Country == "SINGAPORE" ? ",[AUTO_BAOT]=@AUTO_BAOT" : " ") +
 (CustomizeCompany == "CHEERS" ? ",[PUBLIC_HOLIDAY]=@PUBLIC_HOLIDAY,DIS_CAPP=@DIS_CAPP,DIS_REIMBUST=@DIS_REIMBUST" : " ") + @"
 WHERE  [PROFILECODE] = @PROFILECODE ";
            // Placeholder rewriting and key prefixing work as in Insert. The order of the Add
            // calls below does not matter, because placeholders are paired with entries by name.
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILEDESC", systemsetting.Profile.Name);
            param.Add(dbconn.ParamSyntax + "G_DATEFORMAT", systemsetting.dateformat);
            param.Add(dbconn.ParamSyntax + "PROBATION_PRD", systemsetting.probationperiod);
            param.Add(dbconn.ParamSyntax + "LINK_LEAVE", systemsetting.linkleave);
            param.Add(dbconn.ParamSyntax + "LINK_CLAIM", systemsetting.linkclaim);
            param.Add(dbconn.ParamSyntax + "PAY_MESSAGE1", systemsetting.message1);
            param.Add(dbconn.ParamSyntax + "PAY_MESSAGE2", systemsetting.message2);
            param.Add(dbconn.ParamSyntax + "ANNUALCODE", systemsetting.enchashmentcode);
            param.Add(dbconn.ParamSyntax + "CODE7", systemsetting.roundingformula);
            param.Add(dbconn.ParamSyntax + "IS_MALAYSIA_PAYROLL", systemsetting.cpfmaxformula);
            param.Add(dbconn.ParamSyntax + "CP38_CODE", systemsetting.nspcode);
            param.Add(dbconn.ParamSyntax + "RETIRE_AGE", systemsetting.retiredage);
            param.Add(dbconn.ParamSyntax + "CODE2", systemsetting.code2);
            param.Add(dbconn.ParamSyntax + "LOCAL_CURR_CODE", systemsetting.localcurrency.Value);
            param.Add(dbconn.ParamSyntax + "AUTO_CONFIRMATION", systemsetting.confirmatonduenotice ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "DEDUCT_MID_CPF", systemsetting.midmonthpaysubecttocpf ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "CODE10", systemsetting.enchashresignstaff);
            param.Add(dbconn.ParamSyntax + "CODE16", systemsetting.Code16);
            param.Add(dbconn.ParamSyntax + "CODE4", systemsetting.autodetectfwllevyifnplabsent ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "ADDFUND", systemsetting.additionalcom ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "ISINCPREFIXS", systemsetting.midmonthcpffactor ? "" : "1");
            param.Add(dbconn.ParamSyntax + "IS_HIRE_TRMT_PRORATE", systemsetting.proratenewhired ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "ENABLE_SC_INJECT", systemsetting.enablescriptinject ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "ENABLE_CFUND", systemsetting.paysubcomfund ? "T" : "F");
            param.Add(dbconn.ParamSyntax + "DEFAULT_BFACTOR", systemsetting.bonusfactor);
            param.Add(dbconn.ParamSyntax + "HIRE_TERMINATE_PRORATE", systemsetting.formula.Value);
            param.Add(dbconn.ParamSyntax + "HIRE_TRMT_FLATDAY", systemsetting.method);
            param.Add(dbconn.ParamSyntax + "OEA_IRA", systemsetting.mosscheme);
            param.Add(dbconn.ParamSyntax + "MVC", systemsetting.mvcscheme);
            param.Add(dbconn.ParamSyntax + "NVCCAP", systemsetting.mvcmax);
            param.Add(dbconn.ParamSyntax + "NVCROUND", systemsetting.mvc);
            param.Add(dbconn.ParamSyntax + "DEF_MVCP", systemsetting.defmvc);
            param.Add(dbconn.ParamSyntax + "CODE9", systemsetting.mvcmethod);
            param.Add(dbconn.ParamSyntax + "MSOMAX", Convert.ToDouble(systemsetting.msomax));
            param.Add(dbconn.ParamSyntax + "MSOADDMAX", Convert.ToDouble(systemsetting.msoaddmax));
            param.Add(dbconn.ParamSyntax + "HIRED_AGE", systemsetting.hiredage);
            param.Add(dbconn.ParamSyntax + "CODE8", systemsetting.CODE8);
            param.Add(dbconn.ParamSyntax + "CODE20", systemsetting.CODE20);
            // PROFILECODE appears only in the WHERE clause, as the row key, and is bound like any
            // other parameter.
            param.Add(dbconn.ParamSyntax + "PROFILECODE", systemsetting.Profile.Code);
            // As in Insert, AUTO_BAOT is added for every country, although its SET item exists
            // only for SINGAPORE.
            param.Add(dbconn.ParamSyntax + "AUTO_BAOT", systemsetting.AutoBoat);
            param.Add(dbconn.ParamSyntax + "CODE19", systemsetting.MidMonthSubjectToSDF);

            // The CHEERS entries are added before the country entries here, the reverse of Insert.
            // The order has no effect, since each name is added once and the map is keyed by name.
            if (CustomizeCompany == "CHEERS")
            {
                param.Add(dbconn.ParamSyntax + "PUBLIC_HOLIDAY", systemsetting.PublicHodiay);
                param.Add(dbconn.ParamSyntax + "DIS_CAPP", systemsetting.DiscountCapping);
                param.Add(dbconn.ParamSyntax + "DIS_REIMBUST", systemsetting.DiscountReimbustment);
            }
            if (systemsetting.Query.Country == "INDONESIA")
            {
                param.Add(dbconn.ParamSyntax + "DEDUCT_MID_JST", systemsetting.MidMonthPaySubjectToJST);
                param.Add(dbconn.ParamSyntax + "JAMSOS_EE", systemsetting.Jamsos_EE);
                param.Add(dbconn.ParamSyntax + "JAMSOS_ER", systemsetting.Jamsos_ER);
                param.Add(dbconn.ParamSyntax + "JAMSOS_IT", systemsetting.Jamsos_IT);
                param.Add(dbconn.ParamSyntax + "CUST_INCO_JST", systemsetting.CUST_INCO_JST);
                param.Add(dbconn.ParamSyntax + "CUST_JOB_TITLE", systemsetting.CUST_JOB_TITLE);
                param.Add(dbconn.ParamSyntax + "CUST_JKK_JHT_JKM", systemsetting.CUST_JKK_JHT_JKM);
                param.Add(dbconn.ParamSyntax + "CUST_NO_JAMSOSEE", systemsetting.CUST_NO_JAMSOSEE);
                param.Add(dbconn.ParamSyntax + "CUST_TAX_ADJ", systemsetting.CUST_TAX_ADJ);
                param.Add(dbconn.ParamSyntax + "CUST_PRORATE_TAX", systemsetting.CUST_PRORATE_TAX);
            }
            if (systemsetting.Query.Country == "MALAYSIA")
            {
                param.Add(dbconn.ParamSyntax + "DEDUCT_MID_SOCSO", systemsetting.DeductMidSocso);
                param.Add(dbconn.ParamSyntax + "EPF_NO_ROUND", systemsetting.EpfNoRound);
                param.Add(dbconn.ParamSyntax + "IS_COMP_EOFVOL", systemsetting.IsCompEofVol);
                param.Add(dbconn.ParamSyntax + "VOL_ROUND_METHOD", systemsetting.VolRoundMethod);
                param.Add(dbconn.ParamSyntax + "NO_MTH_SALARY", systemsetting.AnnualSalaryMonth);
                param.Add(dbconn.ParamSyntax + "AUDIT", systemsetting.AutoAdjustment);
                param.Add(dbconn.ParamSyntax + "USER_DEFINE_DAY", systemsetting.UserDefineDay);
            }
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Writes the rate, ceiling and ON_ flag group that Update leaves out, plus CODE1 and
        /// OT_HRS_CEILING, which Insert never sets. A new profile therefore holds whatever the
        /// table supplies for those two columns until this method runs.
        /// </summary>
        public void UpdateCompanyMiscSetup(SystemSetting systemsetting, DbConnect dbconn)
        {
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [HRS_WRK_PERYR] = @HRS_WRK_PERYR,
        [DAYRATE_FMLR_CODE] = @DAYRATE_FMLR_CODE,
        [NPLRATE_FMLR_CODE] = @NPLRATE_FMLR_CODE,
        [PREMIUM] = @PREMIUM,
        [OTRATE_FMLR_CODE] = @OTRATE_FMLR_CODE,
        [CODE1] = @CODE1,
        [CODE6] = @CODE6,
        [OT_CEILING_BASIC] = @OT_CEILING_BASIC,
        [OT_CEILING_MIN] = @OT_CEILING_MIN,
        [OT_CEILING_MAX] = @OT_CEILING_MAX,
        [OT_HRS_CEILING] = @OT_HRS_CEILING,
        [CODE5] = @CODE5,
        [ON_OT] = @ON_OT,
        [ON_NPL] = @ON_NPL,
        [ON_NPLHOUR] = @ON_NPLHOUR,
        [ON_ABSENT] = @ON_ABSENT,
        [ON_SHF] = @ON_SHF,
        [SHF_AVG_MTH] = @SHF_AVG_MTH,
        [ON_RESTDAY] = @ON_RESTDAY,
        [CODE12] = @CODE12,
        [CODE15] = @CODE15
 WHERE  [PROFILECODE] = @PROFILECODE ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "HRS_WRK_PERYR", systemsetting.hourworkperyear);
            param.Add(dbconn.ParamSyntax + "DAYRATE_FMLR_CODE", systemsetting.dayratefmlrcode);
            param.Add(dbconn.ParamSyntax + "NPLRATE_FMLR_CODE", systemsetting.nplratefmlrcode);
            param.Add(dbconn.ParamSyntax + "PREMIUM", systemsetting.premium);
            param.Add(dbconn.ParamSyntax + "OTRATE_FMLR_CODE", systemsetting.otratefmlcord);
            param.Add(dbconn.ParamSyntax + "CODE1", systemsetting.code1);
            param.Add(dbconn.ParamSyntax + "CODE6", systemsetting.code6);
            param.Add(dbconn.ParamSyntax + "OT_CEILING_BASIC", systemsetting.otceilingbasic);
            param.Add(dbconn.ParamSyntax + "OT_CEILING_MIN", systemsetting.otceilingmin);
            param.Add(dbconn.ParamSyntax + "OT_CEILING_MAX", systemsetting.otceilingmax);
            param.Add(dbconn.ParamSyntax + "OT_HRS_CEILING", systemsetting.othrsceiling);
            param.Add(dbconn.ParamSyntax + "CODE5", systemsetting.code5);
            param.Add(dbconn.ParamSyntax + "ON_OT", systemsetting.onot);
            param.Add(dbconn.ParamSyntax + "ON_NPL", systemsetting.onnpl);
            param.Add(dbconn.ParamSyntax + "ON_NPLHOUR", systemsetting.onnplhour);
            param.Add(dbconn.ParamSyntax + "ON_ABSENT", systemsetting.onabsent);
            param.Add(dbconn.ParamSyntax + "ON_SHF", systemsetting.onsfh);
            param.Add(dbconn.ParamSyntax + "SHF_AVG_MTH", systemsetting.shfavgmonth);
            param.Add(dbconn.ParamSyntax + "ON_RESTDAY", systemsetting.onrestday);
            param.Add(dbconn.ParamSyntax + "CODE12", systemsetting.code12);
            param.Add(dbconn.ParamSyntax + "CODE15", systemsetting.code15);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", systemsetting.Profile.Code);
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Writes the five rest-day columns for the profile named by pprestday.Profile.Code.
        /// RESTDAY_FUND is also written by Insert, which only seeds it, so this is the method that
        /// changes it afterwards. LoadRestDayByProflieCode reads the same five columns back.
        /// </summary>
        public void UpdateRestDay(PayparaRestDay pprestday, DbConnect dbconn)
        {
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [RESTDAY_TAX] = @RESTDAY_TAX,
        [RESTDAY_FUND] = @RESTDAY_FUND,
        [RESTDAY_OT] = @RESTDAY_OT,
        [RESTDAY_NPL] = @RESTDAY_NPL,
        [IS_PREMIUM_GRP] = @IS_PREMIUM_GRP
 WHERE  [PROFILECODE] = @PROFILECODE ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "RESTDAY_TAX", pprestday.restdaytax);
            param.Add(dbconn.ParamSyntax + "RESTDAY_FUND", pprestday.restdayfund);
            param.Add(dbconn.ParamSyntax + "RESTDAY_OT", pprestday.restdayot);
            param.Add(dbconn.ParamSyntax + "RESTDAY_NPL", pprestday.restdaynpl);
            param.Add(dbconn.ParamSyntax + "IS_PREMIUM_GRP", pprestday.ispremiumgrp);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", pprestday.Profile.Code);
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Sets the single IS_XMONTH column for the profile in crossmonth.Profile. No other method
        /// here reads it by name, though the SELECT * loaders return it with the rest of the row.
        /// </summary>
        public void UpdateIs_XMonth(CrossMonth crossmonth, DbConnect dbconn)
        {
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [IS_XMONTH] = @IS_XMONTH
 WHERE  [PROFILECODE] = @PROFILECODE ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "IS_XMONTH", crossmonth.IsXMonth);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", crossmonth.Profile.Code);
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Stores the bank export date for whichever profile bankExport.Profile names.
        /// GetBANK_EXPORT_DATE reads the date only from the DEFAULT profile, so a date saved under
        /// any other code is not returned there.
        /// </summary>
        public void UpdateExportDate(BankExport bankExport, DbConnect dbconn)
        {
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [BANK_EXPORT_DATE] = @BANK_EXPORT_DATE
 WHERE  [PROFILECODE] = @PROFILECODE ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "BANK_EXPORT_DATE", bankExport.Date);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", bankExport.Profile.Code);
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// 更新工作参数表中的津贴率计算原则和需要累计的员工工资计算因子
        /// </summary>
        /// <param name="allowance">更新参数实体</param>
        /// <param name="dbconn">数据库连接对象</param>
        public void UpdatePayparaFromProrateAllowance(Allowance allowance, DbConnect dbconn)
        {
            // Both formula values are read through .Value, and the two IS_FIX flags are bound as
            // they come. LoadProrateAllowance reads these four columns back together with
            // PROFILEDESC.
            string SQLCmd = @"UPDATE PAYPARA1
 SET [PRORATE_ALLW_FMLR]=@PRORATE_ALLW_FMLR,
     [PRORATE_ALLW_FMLRX] = @PRORATE_ALLW_FMLRX,
     [IS_FIX_NPL]=@IS_FIX_NPL,
     [IS_FIX_GRP]=@IS_FIX_GRP
 WHERE  [PROFILECODE] = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PRORATE_ALLW_FMLR", allowance.ProrateAllowFMLR.Value);
            param.Add(dbconn.ParamSyntax + "PRORATE_ALLW_FMLRX", allowance.XprorateAllowFMLR.Value);
            param.Add(dbconn.ParamSyntax + "IS_FIX_NPL", allowance.fixNPL);
            param.Add(dbconn.ParamSyntax + "IS_FIX_GRP", allowance.fixGRP);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", allowance.Profile.Code);
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// 更新工作参数中的密码设置项
        /// </summary>
        /// <param name="profile">更新参数实体</param>
        /// <param name="dbconn">数据库连接对象</param>
        public void UpdatePayparaFromPasswordSetting(Profile profile, DbConnect dbconn)
        {
            // All nine columns come from profile.PasswordSetting, so that nested object must be
            // set. LoadPasswordSettingbyCode selects the same nine plus PROFILEDESC, so a column
            // added here must be added there too.
            string SQLCmd = @"UPDATE PAYPARA1
 SET [ERROR_LOCK_COUNT]=@ERROR_LOCK_COUNT,
     [MIN_PW_CHAR] = @MIN_PW_CHAR,
     [REUSE_PW_CYCLE]=@REUSE_PW_CYCLE,
     [IS_COMPLEX_PWD]=@IS_COMPLEX_PWD,
     [HAS_UPPERCASE] = @HAS_UPPERCASE,
     [HAS_LOWERCASE]=@HAS_LOWERCASE,
     [HAS_NUMBERS]=@HAS_NUMBERS,
     [HAS_SYMBOLS]=@HAS_SYMBOLS,
     [EXPIRED_DAYS]=@EXPIRED_DAYS 
 WHERE  [PROFILECODE] = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "ERROR_LOCK_COUNT", profile.PasswordSetting.LoginErrorCount);
            param.Add(dbconn.ParamSyntax + "MIN_PW_CHAR", profile.PasswordSetting.MinimumPasswordCharacter);
            param.Add(dbconn.ParamSyntax + "REUSE_PW_CYCLE", profile.PasswordSetting.ReusePasswordCycle);
            param.Add(dbconn.ParamSyntax + "IS_COMPLEX_PWD", profile.PasswordSetting.IsComplex);
            param.Add(dbconn.ParamSyntax + "HAS_UPPERCASE", profile.PasswordSetting.HasUpper);
            param.Add(dbconn.ParamSyntax + "HAS_LOWERCASE", profile.PasswordSetting.HasLower);
            param.Add(dbconn.ParamSyntax + "HAS_NUMBERS", profile.PasswordSetting.HasNumber);
            param.Add(dbconn.ParamSyntax + "HAS_SYMBOLS", profile.PasswordSetting.HasSymbol);
            param.Add(dbconn.ParamSyntax + "EXPIRED_DAYS", profile.PasswordSetting.PasswordExpiredCount);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// The four NSP columns written here are read back in several shapes.
        /// LoadNSPDataByProfileCode returns them as a row, the Get*_NSPbyProfileCode and
        /// GetNSP_FORMULA methods return one value at a time, and GetFormula returns them with
        /// NULLs replaced by defaults. OT_NSP is filled from the property otSNP.
        /// </summary>
        public void UpdateNSP(Profile profile, DbConnect dbconn)
        {
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET 
 [OT_NSP]=@OT_NSP,
 [SHF_NSP]=@SHF_NSP,
 [REST_NSP]=@REST_NSP,
 [NSP_FORMULA]=@NSP_FORMULA
 WHERE  [PROFILECODE] = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "OT_NSP", profile.otSNP);
            param.Add(dbconn.ParamSyntax + "SHF_NSP", profile.shiftNSP);
            param.Add(dbconn.ParamSyntax + "REST_NSP", profile.restNSP);
            param.Add(dbconn.ParamSyntax + "NSP_FORMULA", profile.nspFormaula.Value);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Writes the four DEFAULT_ columns and SHIFT_WORKER straight from profile. No method in
        /// this class reads them by name; only the SELECT * loaders return them.
        /// </summary>
        public void Update_CustomizeDefaultSetting(Profile profile, DbConnect dbconn)
        {
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [DEFAULT_TENURE] = @DEFAULT_TENURE,
        [DEFAULT_COMPANY] = @DEFAULT_COMPANY,
        [DEFAULT_PAYTYPE] = @DEFAULT_PAYTYPE,
        [DEFAULT_SEMI_MONTH] = @DEFAULT_SEMI_MONTH,
        [SHIFT_WORKER] = @SHIFT_WORKER
 WHERE  [PROFILECODE] = @PROFILECODE ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "DEFAULT_TENURE", profile.DefaultTenure);
            param.Add(dbconn.ParamSyntax + "DEFAULT_COMPANY", profile.DefaultCompany);
            param.Add(dbconn.ParamSyntax + "DEFAULT_PAYTYPE", profile.DefaultPayType);
            param.Add(dbconn.ParamSyntax + "DEFAULT_SEMI_MONTH", profile.DefaultSemiMonth);
            param.Add(dbconn.ParamSyntax + "SHIFT_WORKER", profile.ShiftWorker);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Writes all twelve EXTRA_CODE columns and the EXCLUDE_ALCODE columns 3 to 12; this
        /// statement has no EXCLUDE_ALCODE1 or EXCLUDE_ALCODE2. UpdateExtraCode writes only the
        /// first seven EXTRA_CODE columns from the same profile properties, so the two methods
        /// overlap, and whichever runs later decides codes 1 to 7.
        /// </summary>
        public void Update_CustomizeAllowanceSetting(Profile profile, DbConnect dbconn)
        {
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [EXTRA_CODE1] = @EXTRA_CODE1,
        [EXTRA_CODE2] = @EXTRA_CODE2,
        [EXTRA_CODE3] = @EXTRA_CODE3,
        [EXTRA_CODE4] = @EXTRA_CODE4,
        [EXTRA_CODE5] = @EXTRA_CODE5,
        [EXTRA_CODE6] = @EXTRA_CODE6,
        [EXTRA_CODE7] = @EXTRA_CODE7,
        [EXTRA_CODE8] = @EXTRA_CODE8,
        [EXTRA_CODE9] = @EXTRA_CODE9,
        [EXTRA_CODE10] = @EXTRA_CODE10,
        [EXTRA_CODE11] = @EXTRA_CODE11,
        [EXTRA_CODE12] = @EXTRA_CODE12,
        [EXCLUDE_ALCODE3] = @EXCLUDE_ALCODE3,
        [EXCLUDE_ALCODE4] = @EXCLUDE_ALCODE4,
        [EXCLUDE_ALCODE5] = @EXCLUDE_ALCODE5,
        [EXCLUDE_ALCODE6] = @EXCLUDE_ALCODE6,
        [EXCLUDE_ALCODE7] = @EXCLUDE_ALCODE7,
        [EXCLUDE_ALCODE8] = @EXCLUDE_ALCODE8,
        [EXCLUDE_ALCODE9] = @EXCLUDE_ALCODE9,
        [EXCLUDE_ALCODE10] = @EXCLUDE_ALCODE10,
        [EXCLUDE_ALCODE11] = @EXCLUDE_ALCODE11,
        [EXCLUDE_ALCODE12] = @EXCLUDE_ALCODE12
 WHERE  [PROFILECODE] = @PROFILECODE ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            // EXTRA_CODE1 and EXTRA_CODE2 take the named properties ExtraCodeAllowHoliday and
            // ExtraCodeAnnualLeaveEnchashment. From 3 onward the property number matches the
            // column number.
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE1", profile.ExtraCodeAllowHoliday);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE2", profile.ExtraCodeAnnualLeaveEnchashment);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE3", profile.ExtarCode3);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE4", profile.ExtarCode4);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE5", profile.ExtarCode5);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE6", profile.ExtarCode6);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE7", profile.ExtarCode7);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE8", profile.ExtarCode8);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE9", profile.ExtarCode9);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE10", profile.ExtarCode10);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE11", profile.ExtarCode11);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE12", profile.ExtarCode12);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE3", profile.ExcludeAllow3);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE4", profile.ExcludeAllow4);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE5", profile.ExcludeAllow5);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE6", profile.ExcludeAllow6);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE7", profile.ExcludeAllow7);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE8", profile.ExcludeAllow8);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE9", profile.ExcludeAllow9);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE10", profile.ExcludeAllow10);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE11", profile.ExcludeAllow11);
            param.Add(dbconn.ParamSyntax + "EXCLUDE_ALCODE12", profile.ExcludeAllow12);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);

            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// 删除工作参数表中的记录
        /// </summary>
        /// <param name="profile">Profile实体(使用ProfileCode)</param>
        /// <param name="dbconn">数据库连接对象</param>
        public void Delete(Profile profile, DbConnect dbconn)
        {
            // Removes every row with this code. A code with no row deletes nothing and raises
            // nothing, and the rows are gone for good only once the caller commits dbTrans.
            string SQLCmd = "DELETE FROM PAYPARA1 WHERE PROFILECODE = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);

            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// 根据ProfileCode查询Payparal表中记录的总数
        /// </summary>
        /// <param name="profile">Profile实体(使用ProfileCode)</param>
        /// <param name="dbconn">数据库连接对象</param>
        /// <returns>返回总数</returns>
        public int GetPayparaCountByProfileCode(Profile profile, DbConnect dbconn)
        {
            // Starts at 0 and is filled by reference. COUNT(*) always yields one row, so the
            // result is the number of rows that carry this code, and 0 when there are none.
            int ProfileCount = 0;
            string SQLCmd = " SELECT COUNT(*) FROM PAYPARA1  WHERE PROFILECODE = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            try
            {
                dbconn.ExecuteScalar(SQLCmd, dbconn.dbTrans, ref ProfileCount, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }

            return ProfileCount;
        }

        /// <summary>
        /// 根据ProfileDesc查询Payparal表中记录的总数
        /// </summary>
        /// <param name="profile">Profile实体(使用Name)</param>
        /// <param name="dbconn">数据库连接对象</param>
        /// <returns>返回总数</returns>
        public int GetPayparaCountByProfileDesc(Profile profile, DbConnect dbconn)
        {
            int ProfileCount = 0;
            // Counts rows whose description equals profile.Name. A result above zero means at
            // least one profile already uses that name.
            string SQLCmd = " SELECT COUNT(*) FROM PAYPARA1  WHERE PROFILEDESC = @PROFILEDESC";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILEDESC", profile.Name);
            try
            {
                dbconn.ExecuteScalar(SQLCmd, dbconn.dbTrans, ref ProfileCount, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return ProfileCount;
        }

        /// <summary>
        /// 查询默认工作参数的银行导出日期
        /// </summary>
        /// <param name="dbconn">数据库连接对象</param>
        /// <returns>返回dd/MM/yyyy格式的日期字符串</returns>
        public string GetBANK_EXPORT_DATE(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Style 103 of CONVERT renders the date as dd/mm/yyyy, and nvarchar(10) is exactly
            // long enough for that form, so the caller gets text rather than a DateTime. Only the
            // DEFAULT profile is read, whatever profile UpdateExportDate was given.
            string SQLCmd = "SELECT CONVERT(nvarchar(10), BANK_EXPORT_DATE, 103) AS BANK_EXPORT_DATE FROM PAYPARA1 WHERE PROFILECODE = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", "DEFAULT");
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            // Reads the first cell of the first row. With no DEFAULT row, Rows[0] throws
            // IndexOutOfRangeException. A NULL date comes back as an empty string, because DBNull
            // converts to "" with ToString.
            return dt.Rows[0][0].ToString().Trim();
        }

        public DataTable LoadProfile(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // RTRIM removes trailing blanks from both columns before they reach the table. The row
            // whose code is NONE is left out, unlike LoadProfileCode below, which returns every
            // code.
            string selectStr = @"Select RTRIM(PROFILECODE) as PROFILECODE,RTRIM(PROFILEDESC) AS PROFILEDESC From PAYPARA1 WHERE PROFILECODE <>'NONE'";
            try
            {
                // The query has no parameters, so the overload without a map is used and param is
                // left untouched.
                dbconn.FillTable(selectStr, dbconn.dbTrans, dt);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
            }
            return dt;
        }

        public DataTable LoadProfileCode(DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // Returns every PROFILECODE, including NONE when such a row exists, trimmed of
            // trailing blanks.
            string SQLCmd = "Select RTRIM(PROFILECODE) as PROFILECODE From PAYPARA1";
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
            }
            return dt;
        }

        /// <summary>
        /// 根据ProfileCode获取一行密码设置数据
        /// </summary>
        /// <param name="profile">Profile实体(使用ProfileCode)</param>
        /// <returns>返回一行密码设置记录</returns>
        public DataTable LoadPasswordSettingbyCode(Profile profile, DbConnect dbconn)
        {
            // Here the map is built before the SQL text. That order has no effect, because the key
            // already carries ParamSyntax and the statement is rewritten to match before it runs.
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            string SQLCmd = @"SELECT PROFILEDESC,ERROR_LOCK_COUNT,REUSE_PW_CYCLE,MIN_PW_CHAR,IS_COMPLEX_PWD,HAS_UPPERCASE,HAS_LOWERCASE,HAS_NUMBERS,HAS_SYMBOLS,EXPIRED_DAYS FROM PAYPARA1  WHERE PROFILECODE =@PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }
        /// <summary>
        /// 根据条件查询工作参数表中记录
        /// </summary>
        /// <param name="profile">Profile实体(使用ProfileCode字段)</param>
        /// <returns>返回一行记录</returns>
        public DataTable LoadByProfileCode(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns all columns of the profile's row, or an empty table when the code has no
            // row, so callers must check Rows.Count before reading.
            string SQLCmd = "SELECT * FROM PAYPARA1 WHERE PROFILECODE = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);

            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// 根据ProfileCode查询PAYPARA1表中休息日相关列值
        /// </summary>
        /// <param name="profile">Profile实体(使用ProfileCode字段)</param>
        /// <returns>返回一行DataTable</returns>
        public DataTable LoadRestDayByProflieCode(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            // The column order here differs from UpdateRestDay's SET list, with RESTDAY_TAX last,
            // so callers reading by position must follow this order.
            string SQLCmd = "SELECT RESTDAY_FUND,RESTDAY_OT,RESTDAY_NPL,IS_PREMIUM_GRP,RESTDAY_TAX FROM PAYPARA1 WHERE PROFILECODE=@PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// 根据ProfileCode查询PAYPARA1中津贴率计算原则和是否需要累计的员工工资计算因子
        /// </summary>
        /// <param name="profile">Profile实体(使用ProfileCode字段)</param>
        /// <returns>返回一行DataTable</returns>
        public DataTable LoadProrateAllowance(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            // Returns, as one row or none, the four prorating columns written by
            // UpdatePayparaFromProrateAllowance, with PROFILEDESC in front.
            string SQLCmd =
@"SELECT PROFILEDESC,PRORATE_ALLW_FMLR,PRORATE_ALLW_FMLRX,IS_FIX_NPL,IS_FIX_GRP FROM PAYPARA1 WHERE PROFILECODE=@PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        public DataTable LoadNSPDataByProfileCode(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            // Returns the four NSP columns as stored, NULLs included, unlike GetFormula, which
            // substitutes defaults.
            string SQLCmd = @"SELECT OT_NSP,SHF_NSP,REST_NSP,NSP_FORMULA FROM PAYPARA1 WHERE PROFILECODE = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }
        /// <summary>
        /// 根据ProfileCode查询所有字段
        /// </summary>
        public DataTable LoadAllProfileByProfileCode(Profile profile, DbConnect dbconn)
        {
            // Runs the same SELECT * as LoadByProfileCode and as the string overload further down.
            // The three differ only in how the code is supplied and in whether param is cleared
            // afterwards.
            DataTable dt = new DataTable();
            string SQLCmd = "SELECT * FROM PAYPARA1 WHERE PROFILECODE = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);

            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }

            return dt;
        }
        /// <summary>
        /// 根据ProfileCode和Year查询津贴代码
        /// </summary>
        /// <param name="profile">Profile实体(使用ProfileCode和Allowance.Period.Year)</param>
        /// <returns>返回含津贴代码的一行DataTable</returns>
        public DataTable LoadCustomizeAllowanceByProfileAndYear(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Each description column is a correlated subquery that looks up the allowance
            // description for one EXTRA_CODE in ALLOWNCE for the given YEAR. The first two are
            // aliased DESCHE and DESCALE and the rest DESC3 to DESC12, so callers must use those
            // names. A code with no allowance that year yields NULL. If one code matches more than
            // one ALLOWNCE row for the year, SQL Server rejects the subquery and the query fails.
            // The EXCLUDE_ALCODE columns get no description.
            string SQLCmd = @"SELECT p.EXTRA_CODE1,p.EXTRA_CODE2,p.EXTRA_CODE3,p.EXTRA_CODE4,p.EXTRA_CODE5,p.EXTRA_CODE6,p.EXTRA_CODE7,p.EXTRA_CODE8,p.EXTRA_CODE9,p.EXTRA_CODE10,p.EXTRA_CODE11,p.EXTRA_CODE12,p.EXCLUDE_ALCODE3,p.EXCLUDE_ALCODE4,p.EXCLUDE_ALCODE5,p.EXCLUDE_ALCODE6,p.EXCLUDE_ALCODE7,p.EXCLUDE_ALCODE8,p.EXCLUDE_ALCODE9,p.EXCLUDE_ALCODE10,p.EXCLUDE_ALCODE11,p.EXCLUDE_ALCODE12,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE1 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESCHE,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE2 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESCALE,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE3 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC3,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE4 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC4,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE5 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC5,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE6 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC6,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE7 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC7,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE8 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC8,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE9 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC9,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE10 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC10,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE11 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC11,(SELECT [DESC] FROM ALLOWNCE A WHERE A.ALLOW_CODE = p.EXTRA_CODE12 AND p.PROFILECODE=@PROFILECODE AND A.YEAR=@YEAR) AS DESC12 FROM PAYPARA1 p WHERE p.PROFILECODE =@PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profile.Code);
            // The year comes from profile.Allowance.Period.Year, so Allowance and its Period must
            // be set. The same YEAR value reaches all twelve subqueries through this one
            // parameter.
            param.Add(dbconn.ParamSyntax + "YEAR", profile.Allowance.Period.Year);

            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }

            return dt;
        }

        /// <summary>
        /// 根据CompanyCode和Country查询PAYPARA1表获取ProfileCode
        /// </summary>
        /// <param name="ccobj">CompanyCountryBO实体(使用Company.Code和Country.Code字段)</param>
        /// <returns>返回含ProfileCode字段的一行DataTable</returns>
        public DataTable LoadProfileCodeByCountryAndCompany(CompanyCountry ccobj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Joins with a comma and matches the rows in WHERE. A company and country that map to
            // no profile give an empty table, and several mappings give one row each. Country is
            // matched on ccobj.Country.Code here, while LoadMVCParamByCountryAndCompany binds
            // Country.Name to the same column.
            string SQLCmd = @"SELECT P.PROFILECODE,P.PROFILEDESC 
 FROM PAYPARA1 P,Companies_Countries CC 
 WHERE P.PROFILECODE = CC.PROFILECODE 
 AND CC.COMPANYCODE = @COMPANYCODE AND CC.COUNTRY = @COUNTRY";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "COMPANYCODE", ccobj.Company.Code);
            param.Add(dbconn.ParamSyntax + "COUNTRY", ccobj.Country.Code);
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// 通过年份获取日期格式
        /// </summary>
        /// <param name="systemSetting">SystemSetting 实体,引用属性Year</param>
        /// <returns>查到记录返回true,否则返回false</returns>
        public bool LoadGDateFormatbyYear(ref SystemSetting systemSetting, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Filters on a YEAR column and takes TOP 1 with no ORDER BY, so when several rows
            // share the year, the server decides whose G_DATEFORMAT is returned.
            string SQLCmd = "SELECT TOP 1 G_DATEFORMAT FROM PAYPARA1 WHERE YEAR=@Year";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            // The key "Year" must match the placeholder @Year letter for letter after the rewrite,
            // so keep the two spellings equal.
            param.Add(dbconn.ParamSyntax + "Year", systemSetting.Period.Year);
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // The format is written into the caller's object only when a row is found.
                // Otherwise systemSetting.dateformat keeps its previous value and false is
                // returned. A NULL format comes back as an empty string.
                if (dt.Rows.Count > 0)
                {
                    systemSetting.dateformat = dt.Rows[0][0].ToString();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }

        public DataTable GetGlobalMessage(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Reads the two pay messages from the DEFAULT profile only. TOP 1 limits the result to
            // one row, and the table is empty when no DEFAULT row exists.
            string SQLCmd = @"SELECT TOP 1 P.PAY_MESSAGE1, P.PAY_MESSAGE2 FROM PAYPARA1 P WHERE PROFILECODE = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", "DEFAULT");
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// 通过profile实体和company实体获取MVC参数
        /// </summary>
        /// <param name="profile">profile实体，对指定公司对应的工作参数</param>
        /// <param name="company">company实体，对指定的公司</param>
        /// <returns>返回datatable</returns>
        public DataTable LoadMVCParamByCountryAndCompany(Profile profile, Company company, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns the MVC settings of the profile mapped to this company and country. The
            // country is bound from profile.Country.Name, so Companies_Countries.COUNTRY must hold
            // the name for a row to match. profile is used only for its country.
            string SQLCmd = @" SELECT P.PROFILECODE, P.MVC,P.CODE9,P.NVCCAP,P.NVCROUND,P.DEF_MVCP 
 FROM Companies_Countries CC,PAYPARA1 P 
 WHERE CC.PROFILECODE = P.PROFILECODE AND CC.COMPANYCODE = @COMPANYCODE AND CC.COUNTRY= @COUNTRY ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "COMPANYCODE", company.Code);
            param.Add(dbconn.ParamSyntax + "COUNTRY", profile.Country.Name);

            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        public string LoadCP38_CODE(string sProfileCode, DbConnect dbconn)
        {
            string CP38_CODE = string.Empty;
            // The profile code is placed in the SQL text as a quoted literal instead of a
            // parameter, with each single quote doubled, so A'B is written as 'A''B'. A null code
            // is turned into an empty string first.
            string SQLCmd = "SELECT CP38_CODE FROM PAYPARA1 WHERE [PROFILECODE]='" + (sProfileCode ?? string.Empty).Replace("'", "''") + "'";
            // This ExecuteScalar overload takes neither dbTrans nor a parameter map. param is not
            // used here, so there is no try/finally around the call.
            dbconn.ExecuteScalar(SQLCmd,true,ref CP38_CODE);         
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return CP38_CODE;
        }
        /// <summary>
        /// 根据ProfileCode查询OT_NSP
        /// </summary>
        /// <param name="reportUtil">ReportUtility对象</param>
        /// <param name="dbconn">数据库连接对象</param>
        /// <returns>OT_NSP(F/N/NS)</returns>
        public string GetOT_NSPbyProfileCode(ReportUtility reportUtil, DbConnect dbconn) 
        {
            string otnsp = string.Empty;
            // profilecode is trimmed and its single quotes are doubled before being spliced into
            // the literal. Unlike LoadCP38_CODE there is no null guard, so a null profilecode
            // throws NullReferenceException before any query runs.
            string SQLCmd = "SELECT OT_NSP FROM PAYPARA1 WHERE [PROFILECODE]='" + reportUtil.profilecode.Trim().Replace("'", "''") + "'";
            dbconn.ExecuteScalar(SQLCmd, true, ref otnsp);          
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return otnsp;
        }
        /// <summary>
        /// 根据ProfileCode查询SHF_NSP
        /// </summary>
        /// <param name="reportUtil">ReportUtility对象</param>
        /// <param name="dbconn">数据库连接对象</param>
        /// <returns>SHF_NSP(F/N/NS)</returns>
        public string GetSHF_NSPbyProfileCode(ReportUtility reportUtil, DbConnect dbconn) 
        {
            string shfnsp = string.Empty;
            // SHF_NSP is read the same way as OT_NSP above; the three Get*_NSP methods differ only
            // in the column they select. LoadNSPDataByProfileCode reads all four NSP columns at
            // once.
            string SQLCmd = "SELECT SHF_NSP FROM PAYPARA1 WHERE [PROFILECODE]='" + reportUtil.profilecode.Trim().Replace("'", "''") + "'";
            dbconn.ExecuteScalar(SQLCmd, true, ref shfnsp);          
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return shfnsp;
        }
        /// <summary>
        /// 根据ProfileCode查询REST_NSP
        /// </summary>
        /// <param name="reportUtil">ReportUtility对象</param>
        /// <param name="dbconn">数据库连接对象</param>
        /// <returns>REST_NSP(F/N/NS)</returns>
        public string GetREST_NSPbyProfileCode(ReportUtility reportUtil, DbConnect dbconn)
        {
            string restnsp = string.Empty;
            string SQLCmd = "SELECT REST_NSP FROM PAYPARA1 WHERE [PROFILECODE]='" + reportUtil.profilecode.Trim().Replace("'", "''") + "'";
            dbconn.ExecuteScalar(SQLCmd, true, ref restnsp);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return restnsp;
        }

        /// <summary>
        /// 根据ProfileCode查询NSP_FORMULA
        /// </summary>
        /// <param name="reportUtil">ReportUtility对象</param>
        /// <param name="dbconn">数据库连接对象</param>
        /// <returns>NSP_FORMULA(0/1)</returns>
        public int GetNSP_FORMULA(ReportUtility reportUtil, DbConnect dbconn)
        {
            // Starts at 0 and is filled by reference, so the stored formula is returned as an int.
            // GetFormula instead returns NSP_FORMULA with NULL replaced by 0.
            int nspformula=0;
            string SQLCmd = "SELECT NSP_FORMULA FROM PAYPARA1 WHERE [PROFILECODE]='" + reportUtil.profilecode.Trim().Replace("'", "''") + "'";
            dbconn.ExecuteScalar(SQLCmd, true, ref nspformula);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return nspformula;
        }

        public DataTable GetDefaultCurrencyCodeByEmpNo(Employee empobj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Walks from employee to company, and from company to profile through
            // Companies_Countries for the given country, and returns that profile's
            // LOCAL_CURR_CODE. An employee with no mapping for the country gives an empty table.
            // The country is bound from empobj.COUNTRY_NAME.
            string SQLCmd = @"SELECT P.LOCAL_CURR_CODE FROM PAYPARA1 P,EMPLOYEE E, Companies_Countries C  
 WHERE E.COMPANYCODE = C.COMPANYCODE AND P.PROFILECODE = C.PROFILECODE AND EMP_NO=@EMP_NO AND COUNTRY=@COUNTRY";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", empobj.No);
            param.Add(dbconn.ParamSyntax + "COUNTRY", empobj.COUNTRY_NAME);

            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        public double GetUserDefinedDays(Employee empobj, DbConnect dbconn)
        {
            // Returns CODE16 of the employee's profile. Insert and Update fill that column from
            // systemsetting.Code16, not from UserDefineDay, which goes to USER_DEFINE_DAY for
            // Malaysian profiles. The result starts at 0 and is filled by reference.
            double user_defined_days = 0;
            string SQLCmd = @"SELECT P.CODE16 FROM PAYPARA1 P,EMPLOYEE E, Companies_Countries C  
 WHERE E.COMPANYCODE = C.COMPANYCODE AND P.PROFILECODE = C.PROFILECODE AND EMP_NO=@EMP_NO AND COUNTRY=@COUNTRY";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", empobj.No);
            param.Add(dbconn.ParamSyntax + "COUNTRY", empobj.COUNTRY_NAME);
            try
            {
                dbconn.ExecuteScalar(SQLCmd, dbconn.dbTrans, ref user_defined_days,param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return user_defined_days;
        }
        /// <summary>
        /// 通过员工编号和国家 查询以下系统参数
        /// 1.共同休假代码
        /// 2.津贴率代码
        /// 3.系统默认币种代码
        /// 4.员工入职和离职比例
        /// 是否需要比例
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable GetSystemParameterByEmpNoAndCountry(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Follows the same employee-to-profile chain as GetDefaultCurrencyCodeByEmpNo and
            // returns five columns at once: CODE6, CODE5, the currency code,
            // HIRE_TERMINATE_PRORATE and the T/F flag IS_HIRE_TRMT_PRORATE.
            string SQLCmd = @"SELECT P.CODE6,P.CODE5,P.LOCAL_CURR_CODE,P.HIRE_TERMINATE_PRORATE,P.IS_HIRE_TRMT_PRORATE 
 FROM EMPLOYEE E, Companies_Countries C, PAYPARA1 P 
 WHERE E.COMPANYCODE = C.CompanyCode AND C.Country = @COUNTRY
 AND C.PROFILECODE = P.PROFILECODE AND E.EMP_NO = @EMP_NO ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.EmpNo);
            param.Add(dbconn.ParamSyntax + "COUNTRY", obj.Country);

            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Takes the code as a plain string, so no Profile object is needed. The query and its
        /// result are the same as in the Profile overload.
        /// </summary>
        public DataTable LoadAllProfileByProfileCode(string profilecode,  DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string SQLCmd = "SELECT * FROM PAYPARA1 WHERE PROFILECODE = @PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", profilecode);

            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }

            return dt;
        }

        public DataTable GetFormula(nsp nspObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Uses INNER JOINs, so an employee with no company mapping for the country, or a
            // mapping to a missing profile, returns no rows. For rows that exist, ISNULL fills a
            // NULL NSP_FORMULA with 0 and a NULL NSP code with 'F'. The OT column is aliased
            // OTNSP, without the underscore the other two keep, so callers must read it under that
            // name.
            string SQLCmd = @"SELECT p.PROFILECODE,ISNULL(p.NSP_FORMULA,0)NSP_FORMULA,
 ISNULL(p.OT_NSP,'F')OTNSP,ISNULL(P.SHF_NSP,'F')SHF_NSP,ISNULL(P.REST_NSP,'F')REST_NSP FROM Companies_Countries cc 
 INNER JOIN EMPLOYEE AS e ON cc.CompanyCode = e.COMPANYCODE 
 INNER JOIN PAYPARA1 AS p ON cc.PROFILECODE = p.PROFILECODE WHERE e.EMP_NO = @EMP_NO AND cc.Country = @COUNTRY";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            // A null employee number or country is replaced with an empty string, so a value is
            // always bound for each placeholder.
            param.Add(dbconn.ParamSyntax + "EMP_NO", nspObj.EmpNo ?? string.Empty);
            param.Add(dbconn.ParamSyntax + "COUNTRY", nspObj.Country ?? string.Empty);
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return dt;
        }


        public void UpdateExtraCode(Profile obj, DbConnect dbconn)
        {
            // Writes only EXTRA_CODE1 to EXTRA_CODE7 and leaves codes 8 to 12 and every
            // EXCLUDE_ALCODE column untouched. Update_CustomizeAllowanceSetting writes the full
            // set from the same properties, and GetExtraCode reads back these seven columns.
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [EXTRA_CODE1] = @EXTRA_CODE1,
        [EXTRA_CODE2] = @EXTRA_CODE2,
        [EXTRA_CODE3] = @EXTRA_CODE3,
        [EXTRA_CODE4] = @EXTRA_CODE4,
        [EXTRA_CODE5] = @EXTRA_CODE5,
        [EXTRA_CODE6] = @EXTRA_CODE6,
        [EXTRA_CODE7] = @EXTRA_CODE7 
 WHERE  [PROFILECODE] = @PROFILECODE ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE1", obj.ExtraCodeAllowHoliday);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE2", obj.ExtraCodeAnnualLeaveEnchashment);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE3", obj.ExtarCode3);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE4", obj.ExtarCode4);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE5", obj.ExtarCode5);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE6", obj.ExtarCode6);
            param.Add(dbconn.ParamSyntax + "EXTRA_CODE7", obj.ExtarCode7);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", obj.Code);
            
            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Mirrors UpdateExtraCode: returns the same seven EXTRA_CODE columns for one profile as a
        /// single row, or no rows when the code is unknown.
        /// </summary>
        public DataTable GetExtraCode(string ProfileCode, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string SQLCmd = @"SELECT EXTRA_CODE1,EXTRA_CODE2,EXTRA_CODE3,EXTRA_CODE4,EXTRA_CODE5,EXTRA_CODE6,EXTRA_CODE7 FROM PAYPARA1 WHERE PROFILECODE=@PROFILECODE";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILECODE", ProfileCode);
            try
            {
                dbconn.FillTable(SQLCmd, dbconn.dbTrans, dt, param);

                //是否存在数据库错误
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Sets the COMPANY column of one profile. COMPANY and PROFILECODE are bound as given, with
        /// no trimming or null handling.
        /// </summary>
        public void UpdateCompnayNameByProfile(string COMPANY, string PROFILECODE, DbConnect dbconn)
        {
            string SQLCmd = @"
 UPDATE PAYPARA1
 SET    [COMPANY] = @COMPANY
 WHERE  [PROFILECODE] = @PROFILECODE ";
            SQLCmd = SQLCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "COMPANY", COMPANY);
            param.Add(dbconn.ParamSyntax + "PROFILECODE", PROFILECODE);

            try
            {
                dbconn.ExecuteNonQuery(SQLCmd, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
        }
    }
}
