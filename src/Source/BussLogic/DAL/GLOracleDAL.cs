/*
 * Declares a data-access class for GL objects with a private parameter dictionary and an insert
 * method that takes a GL object and a value.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using ObjectLayer.EntityLayer;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data.SqlClient;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GLOracleDAL
    {
        private Dictionary<string, object> param;

        public GLOracleDAL()
        { }

        #region Insert in Database
        public void GLOracle_Insert(GL glObj, object value)
        
		{
			try
			{
			}
			catch (Exception ex)
			{
				throw ex;
			}

		}
		#endregion
       
        
    }
}
