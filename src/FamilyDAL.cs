/*
 * Holds only the Family table name and a private parameter dictionary; no queries are defined.
 */
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class FamilyDAL
    {
        public FamilyDAL()
        { }
        Dictionary<string, object> param;
        public const string tablename = "Family";
    }
}
