/*
 * Reads and writes rows of the SALARY_INC table through a DbConnect passed into every method. Each
 * method writes its SQL with '@' markers, swaps them for the connection's ParamSyntax, and stores
 * values in the shared param dictionary under the same prefixed names. It then runs the statement
 * on dbconn.dbTrans, so the work joins whatever transaction the caller holds. A non-blank
 * dbconn.ErrMsg after the call becomes an exception, and the finally block clears param whether or
 * not the call worked. Several reads filter on a year-month range built from a date column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
  /// <summary>
  /// Data access for salary increment rows; it holds no data between calls, since param is rebuilt
  /// at the start of each method and reset at its end.
  /// </summary>
  public class AnnualIncrementDAL
  {
    /// <summary>
    /// Parameters for the statement in progress, keyed by ParamSyntax plus the column name so the
    /// keys match the rewritten markers in the SQL.
    /// </summary>
    private Dictionary<string, object> param;

    /// <summary>
    /// Name of the table every statement here works on; the SQL strings spell it out directly
    /// rather than reading this constant.
    /// </summary>
    public const string tablename = "SALARY_INC";

    public AnnualIncrementDAL()
    {
    }

    /// <summary>
    /// Returns every column of every SALARY_INC row, with no filter or parameters; an empty table
    /// comes back as a DataTable with no rows.
    /// </summary>
    public DataTable Load(DbConnect dbconn)
    {
      DataTable dataTable = new DataTable();
      string sql = "Select\r\n*\r\nFrom SALARY_INC";
      try
      {
        dbconn.FillTable(sql, dbconn.dbTrans, dataTable);
        // FillTable reports failure through ErrMsg rather than by throwing, so this check is what
        // turns a database error into an exception for the caller.
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        // Nothing was put in param here, but clearing it keeps the same end state as the other
        // methods.
        this.param = (Dictionary<string, object>) null;
      }
      return dataTable;
    }

    /// <summary>
    /// Overwrites the computed salary fields, dates, bonus and rating of the single row whose
    /// AUTOID matches obj.AUTOID; a non-matching AUTOID changes no rows.
    /// </summary>
    public void UpdateNewSalary(AnnualIncrement obj, DbConnect dbconn)
    {
      string sql = "\r\n UPDATE SALARY_INC\r\n SET  [NEW_SALARY] = @NEW_SALARY,[EFFECTIVE_DATE]=@EFFECTIVE_DATE,[PROGRESSION_DATE]=@PROGRESSION_DATE,COMPUTED_SALARY=@COMPUTED_SALARY, \r\n WAGE_INC_AMT=@WAGE_INC_AMT,SALARY_WAGE_MIN=@SALARY_WAGE_MIN,SALARY_WAGE_MAX=@SALARY_WAGE_MAX,P_BONUS=@P_BONUS,PB_RATING=@PB_RATING WHERE AUTOID=@AUTOID";
      // Replace changes every '@' in the text, so the column list must not contain a literal '@'
      // of its own.
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      // Dates go in as they are here, so an unset DateTime is written as its default value, unlike
      // Insert, which turns unset dates into NULL.
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "NEW_SALARY",
          obj.NEW_SALARY
        },
        {
          dbconn.ParamSyntax + "EFFECTIVE_DATE",
          obj.EFFECTIVE_DATE
        },
        {
          dbconn.ParamSyntax + "PROGRESSION_DATE",
          obj.PROGRESSION_DATE
        },
        {
          dbconn.ParamSyntax + "AUTOID",
          obj.AUTOID
        },
        {
          dbconn.ParamSyntax + "COMPUTED_SALARY",
          obj.COMPUTED_SALARY
        },
        {
          dbconn.ParamSyntax + "WAGE_INC_AMT",
          obj.WAGE_INC_AMT
        },
        {
          dbconn.ParamSyntax + "SALARY_WAGE_MAX",
          obj.SALARY_WAGE_MAX
        },
        {
          dbconn.ParamSyntax + "SALARY_WAGE_MIN",
          obj.SALARY_WAGE_MIN
        },
        {
          dbconn.ParamSyntax + "P_BONUS",
          obj.P_BONUS
        },
        {
          dbconn.ParamSyntax + "PB_RATING",
          obj.PB_RATING
        }
      };
      try
      {
        dbconn.ExecuteNonQuery(newValue, dbconn.dbTrans, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
    }

    /// <summary>
    /// Adds one increment row for obj.CAREERID and returns 0 when the statement runs; a failure
    /// reaches the caller as an exception rather than as a return value.
    /// </summary>
    public int Insert(AnnualIncrement obj, DbConnect dbconn)
    {
      Employee employee = new Employee();
      int num = 0;
      string sql = "INSERT INTO [dbo].[SALARY_INC] \r\n ([CAREERID] \r\n ,[NEW_SALARY] \r\n ,[OLD_SALARY] \r\n ,[WAGE_INC_AMT] \r\n ,[COMPUTED_SALARY] \r\n ,[ANNU_INC_DATE] \r\n ,[SALARY_WAGE_MIN]\r\n ,[SALARY_WAGE_MAX]\r\n ,[EFFECTIVE_DATE] \r\n ,[PROGRESSION_DATE] \r\n ,[P_BONUS] \r\n ,[NOWPR] \r\n ,[PB_RATING] \r\n ,[PERIOD]) \r\n VALUES \r\n (@CAREERID,@NEW_SALARY,@OLD_SALARY,@WAGE_INC_AMT,@COMPUTED_SALARY,@ANNU_INC_DATE,@SALARY_WAGE_MIN,@SALARY_WAGE_MAX,@EFFECTIVE_DATE,@PROGRESSION_DATE, @P_BONUS,@NOWPR,@PB_RATING, @PERIOD)";
      // The markers are rewritten before the date parameters are added below, but the dictionary
      // keys use the same prefix, so the order of these two steps does not matter.
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "CAREERID",
          obj.CAREERID
        },
        {
          dbconn.ParamSyntax + "NEW_SALARY",
          obj.NEW_SALARY
        },
        {
          dbconn.ParamSyntax + "OLD_SALARY",
          obj.OLD_SALARY
        },
        {
          dbconn.ParamSyntax + "WAGE_INC_AMT",
          obj.WAGE_INC_AMT
        },
        {
          dbconn.ParamSyntax + "COMPUTED_SALARY",
          obj.COMPUTED_SALARY
        },
        {
          dbconn.ParamSyntax + "SALARY_WAGE_MAX",
          obj.SALARY_WAGE_MAX
        },
        {
          dbconn.ParamSyntax + "SALARY_WAGE_MIN",
          obj.SALARY_WAGE_MIN
        },
        {
          dbconn.ParamSyntax + "P_BONUS",
          obj.P_BONUS
        },
        {
          dbconn.ParamSyntax + "PERIOD",
          obj.PERIOD
        },
        {
          dbconn.ParamSyntax + "NOWPR",
          obj.NOWPR
        },
        {
          dbconn.ParamSyntax + "PB_RATING",
          obj.PB_RATING
        }
      };
      // A DateTime never set equals new DateTime() (year 1, January 1), which is sent as DBNull so
      // the column is stored as NULL instead of that placeholder date.
      if (obj.ANNU_INC_DATE == new DateTime())
        this.param.Add(dbconn.ParamSyntax + "ANNU_INC_DATE", DBNull.Value);
      else
        this.param.Add(dbconn.ParamSyntax + "ANNU_INC_DATE", obj.ANNU_INC_DATE);
      // Same default-to-NULL rule for the effective date; for example an obj with only
      // ANNU_INC_DATE set stores NULL here and in PROGRESSION_DATE.
      if (obj.EFFECTIVE_DATE == new DateTime())
        this.param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
      else
        this.param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.EFFECTIVE_DATE);
      if (obj.PROGRESSION_DATE == new DateTime())
        this.param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", DBNull.Value);
      else
        this.param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", obj.PROGRESSION_DATE);
      try
      {
        dbconn.ExecuteNonQuery(newValue, dbconn.dbTrans, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        num = 1;
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
      return num;
    }

    /// <summary>
    /// Deletes the rows of the listed career ids whose PERIOD lies between FromPeriod and ToPeriod
    /// inclusive; the ids arrive as one comma-separated string that may carry quotes.
    /// </summary>
    public void DeleteIDAndPeriod(FilterBy obj, DbConnect dbconn)
    {
      // A null Idstring becomes an empty string, which Split turns into one empty entry that the
      // loop then skips.
      string[] ids = (obj.Idstring ?? string.Empty).Split(',');
      List<string> names = new List<string>();
      this.param = new Dictionary<string, object>();
      for (int index = 0; index < ids.Length; ++index)
      {
        // Strips spaces, then single quotes, then spaces again, so an entry like " '105' " becomes
        // 105.
        string id = ids[index].Trim().Trim('\'').Trim();
        if (id.Length == 0)
          continue;
        // The name uses the entry's position in the original list, so skipped blanks leave gaps:
        // "12,,'AB'" yields ID0 = 12 and ID2 = "AB".
        string name = dbconn.ParamSyntax + "ID" + index.ToString();
        int number;
        names.Add(name);
        // Entries that parse as integers are bound as int, while anything else is bound as text;
        // if every entry is blank, names stays empty and the IN list has no items.
        if (int.TryParse(id, out number))
          this.param.Add(name, number);
        else
          this.param.Add(name, id);
      }
      this.param.Add(dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod);
      this.param.Add(dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod);
      // This text is written with ParamSyntax already in place, so it needs no '@' replacement,
      // and each id reaches the database only as a bound parameter.
      string sql = "DELETE\r\n FROM SALARY_INC\r\n WHERE\r\n CAREERID  IN (" + string.Join(",", names) + ") \r\n AND PERIOD >= " + dbconn.ParamSyntax + "FROMPERIOD \r\n AND PERIOD <= " + dbconn.ParamSyntax + "TOPERIOD ";
      try
      {
        dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
    }

    /// <summary>
    /// Returns increment rows with the employee number and name for one employment type, limited to
    /// rows whose INCR_ID is NULL or 0 and whose progression month falls in the period range.
    /// </summary>
    public DataTable LoadByAllByEmploymentType(FilterBy obj, DbConnect dbconn)
    {
      // The date is cut to year plus month: style 120 gives "2023-07-15..." truncated to "2023",
      // style 101 gives "07/15/2023" truncated to "07", so the key is "202307" and periods must
      // use that six-character form. XQuery and UQuery are added as raw SQL.
      string sql = " SELECT S.CAREERID,S.AUTOID,S.NEW_SALARY,S.WAGE_INC_AMT,S.COMPUTED_SALARY,S.ANNU_INC_DATE,S.P_BONUS,S.OLD_SALARY,S.NOWPR,\r\n EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME\r\n FROM SALARY_INC S,EMP_PROS E,EMPLOYEE\r\n WHERE E.CAREERID = S.CAREERID\r\n AND E.EMP_NO = EMPLOYEE.EMP_NO\r\n AND E.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE\r\n AND ISNULL(S.INCR_ID,0)=0\r\n AND  CONVERT(CHAR(4), S.PROGRESSION_DATE, 120) + CONVERT(CHAR(2), S.PROGRESSION_DATE, 101) >= @FROMPERIOD \r\n AND CONVERT(CHAR(4), S.PROGRESSION_DATE, 120) + CONVERT(CHAR(2), S.PROGRESSION_DATE, 101) <= @TOPERIOD \r\n AND EMPLOYEE.EMP_NO <> '' " + obj.Query.XQuery + obj.Query.UQuery;
      // The extra clauses are appended before this Replace, so any '@' inside XQuery or UQuery is
      // rewritten as well.
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "EMPLOYMENT_TYPE",
          obj.EmploymentType
        },
        {
          dbconn.ParamSyntax + "FROMPERIOD",
          obj.FromPeriod
        },
        {
          dbconn.ParamSyntax + "TOPERIOD",
          obj.ToPeriod
        }
      };
      DataTable dataTable = new DataTable();
      try
      {
        dbconn.FillTable(newValue, dbconn.dbTrans, dataTable, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
      return dataTable;
    }

    /// <summary>
    /// Like LoadByAllByEmploymentType, but it also filters by department and builds the year-month
    /// key from EFFECTIVE_DATE instead of PROGRESSION_DATE.
    /// </summary>
    public DataTable LoadAllbyEmploymentTypeAndDepartment(FilterBy obj, DbConnect dbconn)
    {
      string sql = " SELECT S.CAREERID,S.AUTOID,S.NEW_SALARY,S.WAGE_INC_AMT,S.COMPUTED_SALARY,S.ANNU_INC_DATE,S.P_BONUS,S.OLD_SALARY,NOWPR,\r\n EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME\r\n FROM SALARY_INC S,EMP_PROS E,EMPLOYEE\r\n WHERE E.CAREERID = S.CAREERID\r\n AND E.EMP_NO = EMPLOYEE.EMP_NO\r\n AND ISNULL(S.INCR_ID,0)=0\r\n AND E.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE\r\n AND E.DEPARTMENT = @DEPARTMENT\r\n AND  CONVERT(CHAR(4), EFFECTIVE_DATE, 120) + CONVERT(CHAR(2), EFFECTIVE_DATE, 101) >= @FROMPERIOD \r\n AND CONVERT(CHAR(4), EFFECTIVE_DATE, 120) + CONVERT(CHAR(2), EFFECTIVE_DATE, 101) <= @TOPERIOD \r\n AND EMPLOYEE.EMP_NO <> '' " + obj.Query.XQuery + obj.Query.UQuery;
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "DEPARTMENT",
          obj.Department
        },
        {
          dbconn.ParamSyntax + "EMPLOYMENT_TYPE",
          obj.EmploymentType
        },
        {
          dbconn.ParamSyntax + "FROMPERIOD",
          obj.FromPeriod
        },
        {
          dbconn.ParamSyntax + "TOPERIOD",
          obj.ToPeriod
        }
      };
      DataTable dataTable = new DataTable();
      try
      {
        dbconn.FillTable(newValue, dbconn.dbTrans, dataTable, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
      return dataTable;
    }

    /// <summary>
    /// Returns one increment row by AUTOID with the employee's codes together with their CODE-table
    /// descriptions, such as employment type, occupation, job grade, department and education.
    /// </summary>
    public DataTable LoadbyID(int ID, DbConnect dbconn)
    {
      // Each lookup subquery yields NULL when no CODE row matches, and needs at most one match per
      // category and code. SCHEME maps 'L' to Local, 'F' to Foreigner and anything else to an
      // empty string. PB_RATING is returned as GRADE.
      string sql = "SELECT EMPLOYEE.EMP_NO,S.NEW_SALARY,S.WAGE_INC_AMT,\r\n S.OLD_SALARY,S.COMPUTED_SALARY,S.PB_RATING as GRADE,S.P_BONUS, \r\n (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.EMPLOYMENT_TYPE)+']') FROM CODE WHERE CATEGORY = 'ETT' AND CODE = E.EMPLOYMENT_TYPE)EMPLOYMENT_TYPE, \r\n CASE WHEN E.SCHEME = 'L' THEN  'Local' \r\n      WHEN E.SCHEME = 'F' THEN 'Foreigner' \r\n ELSE '' \r\n END SCHEME, \r\n E.OCCUPATION OCC_CODE,\r\n E.JOBGRADE JOB_CODE,\r\n E.DEPARTMENT DEP_CODE,\r\n E.EMPLOYMENT_TYPE ETT_CODE,\r\n E.SCHEME SCHEME_CODE,\r\n (SELECT RTRIM(MAPCODE) FROM CODE WHERE CATEGORY = 'DEP' AND CODE=E.DEPARTMENT)DEP_TIER,\r\n (SELECT RTRIM(MAPFIELD) FROM CODE WHERE CATEGORY = 'DEP' AND CODE=E.DEPARTMENT)SUNSET_TIER,\r\n EMPLOYEE.EDUCATION_CODE EDU_CODE,\r\n (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY = 'OCU' AND CODE = E.OCCUPATION)OCCUPATION, \r\n (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY = 'JOB' AND CODE = E.JOBGRADE)JOBGRADE, \r\n (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY = 'DEP' AND CODE = E.DEPARTMENT)DEPARTMENT, \r\n (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY = 'EDU' AND CODE = EMPLOYEE.EDUCATION_CODE)EDUCATION_CODE, \r\n EMPLOYEE.HIRED_DATE, E.INCRE_REVIEW_DATE,S.ANNU_INC_DATE,S.SALARY_WAGE_MAX,SALARY_WAGE_MIN,S.EFFECTIVE_DATE,S.PROGRESSION_DATE \r\n FROM SALARY_INC S,EMP_PROS E,EMPLOYEE\r\n WHERE E.CAREERID = S.CAREERID \r\n AND E.EMP_NO = EMPLOYEE.EMP_NO \r\n AND S.AUTOID = @AUTOID ";
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "AUTOID",
          ID
        }
      };
      DataTable dataTable = new DataTable();
      try
      {
        dbconn.FillTable(newValue, dbconn.dbTrans, dataTable, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
      return dataTable;
    }

    /// <summary>
    /// Sets INCR_ID to NewID on every row of the career id passed as ID, so all of that career's
    /// rows are linked to the same increment at once.
    /// </summary>
    public void UpdateIncrementID(int ID, int NewID, DbConnect dbconn)
    {
      string sql = "\r\n UPDATE SALARY_INC\r\n SET  [INCR_ID] = @INCR_ID WHERE CAREERID=@CAREERID";
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "INCR_ID",
          NewID
        },
        {
          dbconn.ParamSyntax + "CAREERID",
          ID
        }
      };
      try
      {
        dbconn.ExecuteNonQuery(newValue, dbconn.dbTrans, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
    }

    /// <summary>
    /// For every row of career ID, sets NOWPR and moves the row to NewCareerID in one statement;
    /// the WHERE clause matches on the old id.
    /// </summary>
    public void UpdateNoWPRCount(int ID, int NoWPR, int NewCareerID, DbConnect dbconn)
    {
      string sql = "\r\n UPDATE SALARY_INC\r\n SET  [NOWPR] = @NOWPR, CAREERID=@NewID WHERE CAREERID=@CAREERID";
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "NOWPR",
          NoWPR
        },
        {
          dbconn.ParamSyntax + "CAREERID",
          ID
        },
        {
          dbconn.ParamSyntax + "NewID",
          NewCareerID
        }
      };
      try
      {
        dbconn.ExecuteNonQuery(newValue, dbconn.dbTrans, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
    }

    /// <summary>
    /// Deletes by INCR_ID even though the argument and marker are named for a career id, removing
    /// every row linked to that increment.
    /// </summary>
    public void DeleteByIncrementID(int careerID, DbConnect dbconn)
    {
      string sql = "DELETE\r\nFROM SALARY_INC\r\nWHERE\r\n[INCR_ID] = @CAREERID ";
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "CAREERID",
          careerID
        }
      };
      try
      {
        dbconn.ExecuteNonQuery(newValue, dbconn.dbTrans, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
    }

    /// <summary>
    /// Deletes every row of the career id whatever its period or INCR_ID.
    /// </summary>
    public void DeleteByIncrementCareerID(int careerID, DbConnect dbconn)
    {
      string sql = "DELETE\r\nFROM SALARY_INC\r\nWHERE\r\n[CAREERID] = @CAREERID ";
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "CAREERID",
          careerID
        }
      };
      try
      {
        dbconn.ExecuteNonQuery(newValue, dbconn.dbTrans, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
    }

    /// <summary>
    /// Lists career ids and NOWPR (NULL read as 0) for rows whose effective year-month falls in the
    /// range and whose INCR_ID is NULL or empty.
    /// </summary>
    public DataTable LoadIncrementID(FilterBy obj, DbConnect dbconn)
    {
      string sql = " SELECT CAREERID,ISNULL(NOWPR,0)NOWPR FROM SALARY_INC\r\n  WHERE \r\n  CONVERT(CHAR(4), EFFECTIVE_DATE, 120) + CONVERT(CHAR(2), EFFECTIVE_DATE, 101) >= @FROMPERIOD \r\n  AND CONVERT(CHAR(4), EFFECTIVE_DATE, 120) + CONVERT(CHAR(2), EFFECTIVE_DATE, 101) <= @TOPERIOD AND ISNULL(INCR_ID,'') = ''";
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "FROMPERIOD",
          obj.FromPeriod
        },
        {
          dbconn.ParamSyntax + "TOPERIOD",
          obj.ToPeriod
        }
      };
      DataTable dataTable = new DataTable();
      try
      {
        dbconn.FillTable(newValue, dbconn.dbTrans, dataTable, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
      return dataTable;
    }

    public DataTable LoadSalaryIncByPeriod(string Period, DbConnect dbconn)
    {
      // Matches PERIOD exactly against the given string; the INCR_ID column returned is always
      // NULL or empty because of the filter.
      string sql = " SELECT CAREERID,ISNULL(NOWPR,0)NOWPR,INCR_ID FROM SALARY_INC\r\n  WHERE \r\n PERIOD =@PERIOD AND ISNULL(INCR_ID,'') = '' ";
      string newValue = sql.Replace("@", dbconn.ParamSyntax);
      this.param = new Dictionary<string, object>()
      {
        {
          dbconn.ParamSyntax + "PERIOD",
          Period
        }
      };
      DataTable dataTable = new DataTable();
      try
      {
        dbconn.FillTable(newValue, dbconn.dbTrans, dataTable, this.param);
        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
          throw new Exception(dbconn.ErrMsg.Trim());
      }
      catch (Exception ex)
      {
        throw ex;
      }
      finally
      {
        this.param = (Dictionary<string, object>) null;
      }
      return dataTable;
    }
  }
}
